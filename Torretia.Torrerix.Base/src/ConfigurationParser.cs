using System.Xml;

namespace Torretia.Torrerix.Base
{
    /// <summary>
    /// The driver's configuration XML, parsed. Text that is no well-formed XML throws at
    /// construction, so a broken configuration stops the driver before it creates anything.
    /// </summary>
    public class ConfigurationParser
    {
        private XmlDocument m_Document;

        public ConfigurationParser(string sConfiguration)
        {
            m_Document = new XmlDocument();
            m_Document.LoadXml(sConfiguration);
        }
    }
}
