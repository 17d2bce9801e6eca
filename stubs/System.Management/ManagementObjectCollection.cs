// Stand-in for System.Management.ManagementObjectCollection (WMI): the objects a query found.
using System.Collections;

namespace System.Management
{
    public class ManagementObjectCollection : IEnumerable
    {
        ManagementObject[] m_Objects;

        internal ManagementObjectCollection(ManagementObject[] objects)
        {
            m_Objects = objects;
        }

        public IEnumerator GetEnumerator()
        {
            return m_Objects.GetEnumerator();
        }
    }
}
