using System;
using System.Xml;
using System.Diagnostics;

using Torretia.Torrerix.Base;

namespace Torretia.CmDetectorBase
{
    /// <summary>
    /// Configuration of a detector: the names, used flags, units and factors of its data channels
    /// and the names and used flags of its events and inputs. A derived class sizes and fills the
    /// arrays for its channel, event and input counts.
    /// </summary>
    public class CmDetConfigInfo : CmConfigInfoBase
    {
        /// <summary>
        /// Interfaces as m_uiInterface holds them, the index into sCommunicationTypes.
        /// </summary>
        public enum EIFType
        {
            Serial = (int)eCommunicationType.eCommType_RS232,
            Ethernet = (int)eCommunicationType.eCommType_TCPIP
        }

        public string[] m_Channels;
        public bool[] m_ChannelUsed;
        public string[] m_ChannelUnits;
        public double[] m_ChannelFactor;
        public string[] m_Events;
        public bool[] m_EventsUsed;
        public string[] m_Inputs;
        public bool[] m_InputsUsed;

        /// <summary>
        /// By default the counts are the lengths of the arrays, 0 while an array is missing.
        /// </summary>
        public virtual int GetMaxOfChannels()
        {
            return (m_Channels == null) ? 0 : m_Channels.Length;
        }
        public virtual int GetMaxOfEvents()
        {
            return (m_Events == null) ? 0 : m_Events.Length;
        }
        public virtual int GetMaxOfInputs()
        {
            return (m_Inputs == null) ? 0 : m_Inputs.Length;
        }
        public virtual bool IsPDAChannelUsed()
        {
            return false;
        }
        public virtual bool IsPDADetector()
        {
            return false;
        }
        public virtual bool IsUVDetector()
        {
            return false;
        }

        /// <summary>
        /// Reads, after the base settings, "Driver/Channels/Parameter[@name=\"ChannelN\"]" and its
        /// "_Used", "_Units" and "_Factor" entries for each channel N from 1, and the names and
        /// "_Used" entries of "Driver/Events/Parameter[@name=\"EventN\"]" and
        /// "Driver/Inputs/Parameter[@name=\"InputN\"]". A missing node keeps the current value;
        /// the first conversion error ends the read, and earlier values stay applied.
        /// </summary>
        public override void ReadConfigurationFromXml(XmlNode ConfigurationNode, string sDeviceName)
        {
            base.ReadConfigurationFromXml(ConfigurationNode, sDeviceName);
            if (ConfigurationNode == null)
            {
                return;
            }
            try
            {
                XmlNode Node;
                string sPath = "Driver/Channels/";
                for (int iChannel = 0; m_Channels != null && iChannel < m_Channels.Length; iChannel++)
                {
                    string sName = sPath + "Parameter[@name=\"Channel" + (iChannel + 1).ToString();
                    Node = ConfigurationNode.SelectSingleNode(sName + "\"]");
                    if (Node != null)
                    {
                        m_Channels[iChannel] = Node.InnerText;
                    }
                    Node = ConfigurationNode.SelectSingleNode(sName + "_Used\"]");
                    if (Node != null)
                    {
                        m_ChannelUsed[iChannel] = Convert.ToBoolean(Node.InnerText);
                    }
                    Node = ConfigurationNode.SelectSingleNode(sName + "_Units\"]");
                    if (Node != null)
                    {
                        m_ChannelUnits[iChannel] = Node.InnerText;
                    }
                    Node = ConfigurationNode.SelectSingleNode(sName + "_Factor\"]");
                    if (Node != null)
                    {
                        m_ChannelFactor[iChannel] = ParserMisc._ttod(Node.InnerText);
                    }
                }
                ReadNamesFromXml(ConfigurationNode, "Driver/Events/", "Event", m_Events, m_EventsUsed);
                ReadNamesFromXml(ConfigurationNode, "Driver/Inputs/", "Input", m_Inputs, m_InputsUsed);
            }
            catch (Exception exc)
            {
                Debugger.Log(0, Debugger.DefaultCategory, exc.Message);
            }
        }

        private static void ReadNamesFromXml(XmlNode ConfigurationNode, string sPath, string sPrefix, string[] Names, bool[] Used)
        {
            for (int i = 0; Names != null && i < Names.Length; i++)
            {
                string sName = sPath + "Parameter[@name=\"" + sPrefix + (i + 1).ToString();
                XmlNode Node = ConfigurationNode.SelectSingleNode(sName + "\"]");
                if (Node != null)
                {
                    Names[i] = Node.InnerText;
                }
                Node = ConfigurationNode.SelectSingleNode(sName + "_Used\"]");
                if (Node != null)
                {
                    Used[i] = Convert.ToBoolean(Node.InnerText);
                }
            }
        }
    }
}
