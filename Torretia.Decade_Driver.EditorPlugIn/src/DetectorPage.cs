using Dionex.Chromeleon.DDK.V2.InstrumentMethodEditor;
using Dionex.Chromeleon.DDK.V2.InstrumentMethodEditor.Components;
using Dionex.Chromeleon.DDK.V2.Symbols.Client;
using Torretia.Torrerix.Base;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace Torretia.Decade_Driver.EditorPlugIn
{
    public partial class DetectorPage : UserControl, IInitPage
    {
        IPage m_Page;
        private readonly IEditorPlugIn m_EditorPlugIn;
        List<IChannelDescription> m_channelDescriptionList;

        /// <summary>
        /// Construktor
        /// </summary>
        /// <param name="plugIn">Plugin-Instanz</param>
        /// <param name="channelDescriptionList">ChannelDescription-Liste</param>
        public DetectorPage(IEditorPlugIn plugIn, List<IChannelDescription> channelDescriptionList)
        {
            InitializeComponent();
            m_EditorPlugIn = plugIn;
            m_channelDescriptionList = channelDescriptionList;
        }

        /// <summary>
        /// Initialisert die Seite: füllt das Kanalraster und meldet die Hilfe an.
        /// Die Methode wird direkt nach der Erstellung der IPage-Instanz aufgerufen.
        /// </summary>
        /// <param name="page">Die Seite, auf der die View dargestellt wird. Diese kann über IPage.Component mit der aktuellen Gerätekonfiguration abgefragt werden.</param>
        /// <param name="editMethod">Das aktuelle IEditMethod-Objekt. Damit können globale Methodeninformationen editiert werden.</param>
        public void Initialize(IPage page, IEditMethod editMethod)
        {
            m_Page = page;
            // The grid is bound to the page's component, which carries the current instrument
            // configuration.
            Fill2DChannelGrid(page.Component);
            //Enable help
            m_Page.ShowHelp += new EventHandler<HandledEventArgs>(ShowHelpEvent);
        }

        private void Fill2DChannelGrid(IEditorComponent comp)
        {
            // A null or empty channel list never reaches Init; the grid is then only disabled.
            if (m_channelDescriptionList != null && m_channelDescriptionList.Count > 0)
            {
                IList<ChannelGridColumnInfo> colList = CreateChannelGridColumnInfo();
                m_2DChannelGrid.AcquisitionOnEnabled = true;
                // Acquisition can be switched on per channel, but the time columns stay hidden.
                m_2DChannelGrid.AcquisitionTimesVisible = false;
                m_2DChannelGrid.Init(comp, m_channelDescriptionList, colList);
            }
            else
            {
                m_2DChannelGrid.Enabled = false;
            }
        }

        private IList<ChannelGridColumnInfo> CreateChannelGridColumnInfo()
        {
            // This list is always empty, so Init receives no extra column definitions.
            IList<ChannelGridColumnInfo> colList = new List<ChannelGridColumnInfo>();

            return colList;
        }

        //----- Debugging section

        public static void EnumerateSymbol(ISymbol deviceSymbol)
        {
            bool doRecursive;
            // Walks the whole symbol tree depth-first; every name gets the same two-space indent
            // whatever its depth.
            foreach (ISymbol child in deviceSymbol.Children)
            {
                CmLog.LOGUI(String.Format("  '{0}'", child.Name));
                doRecursive = true;
                if (doRecursive)
                    EnumerateSymbol(child);
            }
        }


        /// <summary>
        ///     Ermittle den Pfad zu dieser Instanz des Treibers, damit wir im nächsten 
        /// Schritt zum Hilfeverzeichnis finden.
        /// </summary>
        /// <returns> voller Dateipfad/Name der aktuell laufenden Instanz des Treibers</returns>

        public string GetDriverPath()
        {
            // Location is the file of the assembly holding this code, so the help path is resolved
            // from the driver plug-in, not from the host program.
            return System.Reflection.Assembly.GetExecutingAssembly().Location;
        }

        private void DetectorPage_HelpRequested(object sender, HelpEventArgs hlpevent)
        {
            // The three help handlers open the same topic, so a changed topic name must be changed
            // in all of them.
            String strHelpTopic = "Method1.htm";
            Help.ShowHelp(this, CmHelp.GetUIHelpPath(GetDriverPath()), strHelpTopic);
        }

        private void DetectorPage_HelpButtonClicked(object sender, System.ComponentModel.CancelEventArgs e)
        {
            String strHelpTopic = "Method1.htm";
            Help.ShowHelp(this, CmHelp.GetUIHelpPath(GetDriverPath()), strHelpTopic);
        }

        private void ShowHelpEvent(object sender, System.ComponentModel.HandledEventArgs e)
        {
            String strHelpTopic = "Method1.htm";
            Help.ShowHelp(this, CmHelp.GetUIHelpPath(GetDriverPath()), strHelpTopic);
            e.Handled = true;
        }

    }
}
