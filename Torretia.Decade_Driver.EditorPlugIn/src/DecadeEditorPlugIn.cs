using Dionex.Chromeleon.DDK.V2.InstrumentMethodEditor;
using Dionex.Chromeleon.DDK.V2.Symbols;
using Dionex.Chromeleon.DDK.V2.Symbols.Client;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Torretia.Decade_Driver.EditorPlugIn
{
    /// <summary>
    /// The class the host's method editor loads for the driver: it holds the device symbol and
    /// makes the pages, one per cell channel and one for the detector.
    /// </summary>
    public class DecadeEditorPlugIn : IEditorPlugIn
    {
        private ISymbol m_Symbol;

        public ISymbol Symbol
        {
            get { return m_Symbol; }
        }

        public void Initialize(ISymbol deviceSymbol)
        {
            m_Symbol = deviceSymbol;
        }

        /// <summary>
        /// The cell channels are the channels the device symbol holds, created by the driver under
        /// its configured cell channel names.
        /// </summary>
        public IList<Control> CreatePages()
        {
            List<Control> pages = new List<Control>();
            List<IChannelDescription> channelDescriptions = new List<IChannelDescription>();
            foreach (ISymbol child in m_Symbol.Children)
            {
                if (child.Type == SymbolType.Channel)
                {
                    DetectorCombiPage page = new DetectorCombiPage(this, channelDescriptions.Count, child.Name);
                    page.Text = child.Name;
                    pages.Add(page);
                    channelDescriptions.Add(new ChannelDescription(child));
                }
            }
            DetectorPage detectorPage = new DetectorPage(this, channelDescriptions);
            detectorPage.Text = "Detector";
            pages.Add(detectorPage);
            return pages;
        }
    }
}
