// The host's side for the editor page tests: the driver (005) in demo mode in the DDK stand-in, as
// the driver's example creates it, its device symbol handed to the editor plug-in (006), and the
// plug-in's pages in the method editor stand-in on a shown form.
using System;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using Dionex.Chromeleon.DDK;
using Dionex.Chromeleon.DDK.V2.InstrumentMethodEditor;
using Dionex.Chromeleon.DDK.V2.Symbols.Client;
using Dionex.Chromeleon.Symbols;
using Torretia.Decade_Driver.EditorPlugIn;
using Xunit;

// Mono's WinForms crashes (in libX11) when two test threads create windows at once, and the modal
// window helpers of the tests close what Application.OpenForms holds, which is process-wide: the
// tests of this project run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Torretia.Tests
{
    public sealed class EditorHost : IDisposable
    {
        public readonly Ddk Ddk = new Ddk();
        public readonly Torretia.Decade_Driver.Decade_Driver Driver = new Torretia.Decade_Driver.Decade_Driver();
        public readonly MethodEditor Editor;

        /// <param name="Prepare">Sets the driver's symbols before the editor opens, as the device has them.</param>
        public EditorHost(string sDetectorType = "DECADE ELITE", EditMode eMode = EditMode.Constant, Action<Ddk> Prepare = null)
        {
            XmlDocument Config = new XmlDocument();
            Config.LoadXml(Driver.Configuration);
            Config.SelectSingleNode("/Configuration/Driver/Device/Parameter[@name='Demo Mode']").InnerText = "True";
            Config.SelectSingleNode("/Configuration/Driver/Device/Parameter[@name='Detector Type']").InnerText = sDetectorType;
            Driver.Configuration = Config.OuterXml;
            Driver.InitPorts(Ddk);
            Driver.Init(Ddk);
            if (Prepare != null)
            {
                Prepare(Ddk);
            }
            Editor = new MethodEditor(new DecadeEditorPlugIn(), ClientSymbol.From((Symbol)Ddk.Child("Decade")), eMode);
            Editor.Form.Show();
            Application.DoEvents();
        }

        /// <summary>A control of a page by its name.</summary>
        public T Find<T>(int iPage, string sName) where T : Control
        {
            return (T)Editor.Pages[iPage].Control.Controls.Find(sName, true)[0];
        }

        /// <summary>The value a step of a stage gives a symbol of the device, null if none does.</summary>
        public string Step(string sPath, SeparationMethodStage eStage = SeparationMethodStage.Initial, double dMinutes = 0.0)
        {
            ITimeStepCollection TimeSteps = Editor.Method.Stages.GetStage(eStage).TimeSteps;
            for (int i = 0; i < TimeSteps.Count; i++)
            {
                for (int j = 0; j < TimeSteps[i].SymbolSteps.Count; j++)
                {
                    IPropertyStep Step = TimeSteps[i].SymbolSteps[j] as IPropertyStep;
                    if (Step != null && Step.Symbol.Path == "Decade." + sPath && Math.Abs(TimeSteps[i].Time.Minutes - dMinutes) < 1e-9)
                    {
                        return Step.SymbolValue.BindingValue;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Runs an action that opens modal windows (message boxes, file dialogs): each one is handed
        /// to OnModal once it shows, on the UI thread, and must be closed there.
        /// </summary>
        public static void WithModals(Action Run, Action<Form> OnModal)
        {
            Timer Poll = new Timer();
            Poll.Interval = 200;
            Poll.Tick += delegate
            {
                foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.Modal && f.Visible).ToArray())
                {
                    OnModal(f);
                }
            };
            Poll.Start();
            try
            {
                Run();
            }
            finally
            {
                Poll.Stop();
                Poll.Dispose();
            }
        }

        public void Dispose()
        {
            Editor.Form.Close();
            Editor.Form.Dispose();
            Driver.Exit();
        }
    }
}
