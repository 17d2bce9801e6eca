// Stand-in for System.Management.ManagementObject (WMI): one object's properties by name.
using System.Collections.Generic;

namespace System.Management
{
    public class ManagementObject
    {
        internal Dictionary<string, object> m_Properties = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        public object this[string sPropertyName]
        {
            get { return m_Properties[sPropertyName]; }
        }
    }
}
