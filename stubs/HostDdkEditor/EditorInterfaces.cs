// Stand-in for the host data system's DDK, instrument method editor side: what a driver's editor
// plug-in and its pages see of the host's method editor (the plug-in, its pages, the edited
// component and method with its stages, time steps and symbol steps, the page events, the channel
// descriptions of the channel grid). Only the members the pages and the plug-in use.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Dionex.Chromeleon.DDK.V2.Symbols.Client;

namespace Dionex.Chromeleon.DDK.V2.InstrumentMethodEditor
{
    /// <summary>
    /// The class the host loads for a driver: it gets the device symbol and hands the host its pages.
    /// </summary>
    public interface IEditorPlugIn
    {
        ISymbol Symbol { get; }
        /// <summary>The host hands the plug-in the device symbol.</summary>
        void Initialize(ISymbol deviceSymbol);
        /// <summary>The pages (controls implementing IInitPage), each titled by its Text.</summary>
        IList<Control> CreatePages();
    }

    /// <summary>
    /// A page the host initializes once, right after creating it.
    /// </summary>
    public interface IInitPage
    {
        void Initialize(IPage page, IEditMethod editMethod);
    }

    /// <summary>
    /// The host's frame of one page.
    /// </summary>
    public interface IPage
    {
        IEditorComponent Component { get; }
        /// <summary>Raised when the user asks for help on the page.</summary>
        event EventHandler<HandledEventArgs> ShowHelp;
    }

    /// <summary>
    /// The component (device) a page edits, in the method being edited.
    /// </summary>
    public interface IEditorComponent
    {
        ISymbol Symbol { get; }
        IEditMethod EditMethod { get; }
        event EventHandler<PageEnterArgs> PageEnterEvent;
        event EventHandler<PageLeaveArgs> PageLeaveEvent;
        event EventHandler<PageValidationArgs> PageValidationEvent;
    }

    /// <summary>
    /// How the method is edited: Constant edits one setting for the whole method.
    /// </summary>
    public enum EditMode
    {
        Constant,
        Variable
    }

    public interface IEditMethod
    {
        EditMode Mode { get; }
        void SetModified();
        IStageCollection Stages { get; }
        /// <summary>A new step for a symbol (a property step for a property), not yet in the method.</summary>
        ISymbolStep CreateStep(ISymbol symbol, IEditorComponent component);
    }

    /// <summary>
    /// The stages of a method: the initial settings, then the time table.
    /// </summary>
    public enum SeparationMethodStage
    {
        Initial,
        Timetableitems
    }

    public interface IStageCollection
    {
        IStage GetStage(SeparationMethodStage stage);
    }

    public interface IStage
    {
        SeparationMethodStage Stage { get; }
        ITimeStepCollection TimeSteps { get; }
    }

    public interface ITimeStepCollection
    {
        int Count { get; }
        ITimeStep this[int index] { get; }
        ITimeStep GetOrCreateTimeStep(MethodTime time);
    }

    public interface ITimeStep
    {
        MethodTime Time { get; }
        ISymbolStepCollection SymbolSteps { get; }
        void Remove();
    }

    public interface ISymbolStepCollection
    {
        int Count { get; }
        ISymbolStep this[int index] { get; }
        void Add(ISymbolStep step);
    }

    public interface ISymbolStep
    {
        ISymbol Symbol { get; }
        void Remove();
    }

    /// <summary>
    /// A step that sets a property.
    /// </summary>
    public interface IPropertyStep : ISymbolStep
    {
        ISymbolValue SymbolValue { get; }
    }

    public interface ISymbolValue
    {
        /// <summary>The value as the editor shows and takes it.</summary>
        string BindingValue { get; set; }
    }

    /// <summary>
    /// A time in the method.
    /// </summary>
    public class MethodTime : IComparable<MethodTime>
    {
        private MethodTime(double minutes)
        {
            Minutes = minutes;
        }

        public double Minutes { get; private set; }

        public static MethodTime FromMinutes(double minutes)
        {
            return new MethodTime(minutes);
        }

        public int CompareTo(MethodTime other)
        {
            return Minutes.CompareTo(other.Minutes);
        }

        public override string ToString()
        {
            return string.Format("{0:F3} min", Minutes);
        }
    }

    public class PageEnterArgs : EventArgs
    {
    }

    public class PageLeaveArgs : EventArgs
    {
    }

    public class PageValidationArgs : EventArgs
    {
        public bool Failed { get; private set; }
        public string Message { get; private set; }

        /// <summary>The page refuses the method, saying why.</summary>
        public void Fail(string message)
        {
            Failed = true;
            Message = message;
        }
    }

    /// <summary>
    /// A channel as the channel grid lists it.
    /// </summary>
    public interface IChannelDescription
    {
        string Name { get; }
        ISymbol Symbol { get; }
    }

    public class ChannelDescription : IChannelDescription
    {
        public ChannelDescription(ISymbol channel)
        {
            Symbol = channel;
        }

        public string Name { get { return Symbol.Name; } }
        public ISymbol Symbol { get; private set; }
    }

    /// <summary>
    /// An extra column of the channel grid: a property of each channel, by its name.
    /// </summary>
    public class ChannelGridColumnInfo
    {
        public ChannelGridColumnInfo(string headerText, string symbolName)
        {
            HeaderText = headerText;
            SymbolName = symbolName;
        }

        public string HeaderText { get; private set; }
        public string SymbolName { get; private set; }
    }
}
