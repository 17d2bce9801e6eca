// Stand-in for the host data system's instrument method editor: what the host does with a driver's
// editor plug-in. It hands the plug-in the device symbol, puts the plug-in's pages on the tabs of a
// form, initializes each page with its frame (IPage) and the method, binds the page's symbol
// controls to the method, and raises the page events: enter and leave when the tab changes,
// validation when the method is to be saved, help on F1.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Dionex.Chromeleon.DDK.V2.InstrumentMethodEditor.Components;
using Dionex.Chromeleon.DDK.V2.Symbols.Client;

namespace Dionex.Chromeleon.DDK.V2.InstrumentMethodEditor
{
    public class EditorComponent : IEditorComponent
    {
        public EditorComponent(ISymbol symbol, IEditMethod editMethod)
        {
            Symbol = symbol;
            EditMethod = editMethod;
        }

        public ISymbol Symbol { get; private set; }
        public IEditMethod EditMethod { get; private set; }
        public event EventHandler<PageEnterArgs> PageEnterEvent;
        public event EventHandler<PageLeaveArgs> PageLeaveEvent;
        public event EventHandler<PageValidationArgs> PageValidationEvent;

        public void RaisePageEnter()
        {
            if (PageEnterEvent != null) PageEnterEvent(this, new PageEnterArgs());
        }

        public void RaisePageLeave()
        {
            if (PageLeaveEvent != null) PageLeaveEvent(this, new PageLeaveArgs());
        }

        public PageValidationArgs RaisePageValidation()
        {
            PageValidationArgs args = new PageValidationArgs();
            if (PageValidationEvent != null) PageValidationEvent(this, args);
            return args;
        }
    }

    public class EditorPage : IPage
    {
        public EditorPage(Control control, EditorComponent component)
        {
            Control = control;
            EditorComponent = component;
        }

        public Control Control { get; private set; }
        public EditorComponent EditorComponent { get; private set; }
        public IEditorComponent Component { get { return EditorComponent; } }
        public event EventHandler<HandledEventArgs> ShowHelp;

        public void RaiseShowHelp()
        {
            if (ShowHelp != null) ShowHelp(this, new HandledEventArgs());
        }
    }

    public class MethodEditor
    {
        private readonly List<EditorPage> m_Pages = new List<EditorPage>();
        private readonly TabControl m_Tabs = new TabControl();
        private int m_iCurrent = -1;

        /// <summary>
        /// Loads the plug-in's pages for a device into a new form and enters the first page.
        /// </summary>
        public MethodEditor(IEditorPlugIn plugIn, ISymbol deviceSymbol, EditMode mode)
        {
            Method = new EditMethod(mode);
            Form = new Form();
            Form.Text = "Instrument Method - " + deviceSymbol.Name;
            Form.ClientSize = new Size(880, 560);
            // The form's help button needs the minimize and maximize buttons hidden.
            Form.MaximizeBox = false;
            Form.MinimizeBox = false;
            Form.HelpButton = true;
            m_Tabs.Dock = DockStyle.Fill;
            Form.Controls.Add(m_Tabs);

            plugIn.Initialize(deviceSymbol);
            foreach (Control control in plugIn.CreatePages())
            {
                EditorPage page = new EditorPage(control, new EditorComponent(deviceSymbol, Method));
                TabPage tab = new TabPage(control.Text);
                control.Dock = DockStyle.Fill;
                tab.Controls.Add(control);
                m_Tabs.TabPages.Add(tab);
                ((IInitPage)control).Initialize(page, Method);
                Method.Loading = true;
                Bind(control, page.Component);
                Method.Loading = false;
                m_Pages.Add(page);
            }
            m_Tabs.SelectedIndexChanged += delegate { Select(m_Tabs.SelectedIndex); };
            Form.HelpRequested += delegate (object sender, HelpEventArgs e)
            {
                e.Handled = true;
                m_Pages[m_iCurrent].RaiseShowHelp();
            };
            Select(0);
        }

        public EditMethod Method { get; private set; }
        public Form Form { get; private set; }
        public IList<EditorPage> Pages { get { return m_Pages; } }

        private static void Bind(Control control, IEditorComponent component)
        {
            foreach (Control child in control.Controls)
            {
                if (child is ISymbolControl)
                {
                    ((ISymbolControl)child).Bind(component);
                }
                Bind(child, component);
            }
        }

        /// <summary>
        /// Shows a page: the page shown so far is left, the new one entered.
        /// </summary>
        public void Select(int index)
        {
            if (index == m_iCurrent || index < 0)
            {
                return;
            }
            if (m_iCurrent >= 0)
            {
                m_Pages[m_iCurrent].EditorComponent.RaisePageLeave();
            }
            m_iCurrent = index;
            m_Tabs.SelectedIndex = index;
            m_Pages[index].EditorComponent.RaisePageEnter();
        }

        /// <summary>
        /// What the host does on saving the method when the editor closes: the page shown is left (it
        /// stores what it holds), then every page validates. Returns the failures.
        /// </summary>
        public IList<string> Save()
        {
            List<string> failures = new List<string>();
            m_Pages[m_iCurrent].EditorComponent.RaisePageLeave();
            foreach (EditorPage page in m_Pages)
            {
                PageValidationArgs args = page.EditorComponent.RaisePageValidation();
                if (args.Failed)
                {
                    failures.Add(page.Control.Text + ": " + args.Message);
                }
            }
            return failures;
        }
    }
}
