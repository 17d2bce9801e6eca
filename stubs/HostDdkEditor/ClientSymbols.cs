// Stand-in for the host data system's DDK, instrument method editor side: the client symbols, the
// view the method editor's pages get of the device symbols a driver created. A client symbol is no
// copy: it holds the driver's own symbol of the DDK stand-in (stubs/HostDdk) and reads its name,
// tree, data type and current value from it. A channel that the driver gave a device as owner is a
// child of that device here. One client object stands for one driver symbol.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.CompilerServices;
using Dionex.Chromeleon.DDK.V2.Symbols;
using Host = Dionex.Chromeleon.Symbols;

namespace Dionex.Chromeleon.DDK.V2.Symbols
{
    /// <summary>
    /// What kind of symbol a client symbol is.
    /// </summary>
    public enum SymbolType
    {
        Device,
        Channel,
        Struct,
        Property,
        Command
    }
}

namespace Dionex.Chromeleon.DDK.V2.Symbols.Client
{
    public interface ISymbol
    {
        string Name { get; }
        /// <summary>The dotted path from the top of the tree, e.g. "Decade.Oven.Nominal".</summary>
        string Path { get; }
        SymbolType Type { get; }
        ISymbol Parent { get; }
        IList<ISymbol> Children { get; }
        /// <summary>The symbol below this one at a dotted path relative to it; null if there is none.</summary>
        ISymbol Child(string path);
    }

    public interface IStringProperty : ISymbol
    {
        string Value { get; }
    }

    /// <summary>
    /// A driver symbol as the editor sees it, with what the editor's controls need of its data type:
    /// the value as text, the named values, the range.
    /// </summary>
    public class ClientSymbol : ISymbol
    {
        private static readonly ConditionalWeakTable<Host.Symbol, ClientSymbol> m_Clients = new ConditionalWeakTable<Host.Symbol, ClientSymbol>();

        protected readonly Host.Symbol m_Host;

        protected ClientSymbol(Host.Symbol host)
        {
            m_Host = host;
        }

        /// <summary>
        /// The client symbol of a driver symbol; the same object each time.
        /// </summary>
        public static ClientSymbol From(Host.Symbol host)
        {
            if (host == null)
            {
                return null;
            }
            return m_Clients.GetValue(host, h => (h is Host.StringProperty) ? new ClientStringProperty(h) : new ClientSymbol(h));
        }

        /// <summary>The driver's symbol this one stands for.</summary>
        public Host.Symbol HostSymbol { get { return m_Host; } }
        public string Name { get { return m_Host.Name; } }

        public string Path
        {
            get { return (Parent == null) ? Name : Parent.Path + "." + Name; }
        }

        public SymbolType Type
        {
            get
            {
                if (m_Host is Host.Channel) return SymbolType.Channel;
                if (m_Host is Host.Device) return SymbolType.Device;
                if (m_Host is Host.Struct) return SymbolType.Struct;
                if (m_Host is Host.Command) return SymbolType.Command;
                return SymbolType.Property;
            }
        }

        /// <summary>The parent in the tree, or for a channel the device that owns it.</summary>
        public ISymbol Parent
        {
            get { return From(m_Host.Parent ?? (m_Host.Owner as Host.Symbol)); }
        }

        public IList<ISymbol> Children
        {
            get
            {
                List<ISymbol> children = new List<ISymbol>();
                foreach (Host.Symbol child in m_Host.Children)
                {
                    children.Add(From(child));
                }
                if (Type == SymbolType.Device)
                {
                    foreach (Host.Symbol symbol in m_Host.Ddk.Symbols)
                    {
                        if (symbol is Host.Channel && symbol.Owner == m_Host)
                        {
                            children.Add(From(symbol));
                        }
                    }
                }
                return children;
            }
        }

        public ISymbol Child(string path)
        {
            string[] parts = path.Split(new char[] { '.' }, 2);
            foreach (ISymbol child in Children)
            {
                if (child.Name == parts[0])
                {
                    return (parts.Length == 1) ? child : child.Child(parts[1]);
                }
            }
            return null;
        }

        #region The data type, as the editor's controls use it

        private Host.TypeInt IntType { get { return (m_Host is Host.IntProperty) ? ((Host.IntProperty)m_Host).Type : null; } }
        private Host.TypeDouble DoubleType { get { return (m_Host is Host.DoubleProperty) ? ((Host.DoubleProperty)m_Host).Type : null; } }

        /// <summary>True for int and double properties.</summary>
        public bool IsNumeric { get { return IntType != null || DoubleType != null; } }

        public bool NamedValuesOnly
        {
            get { return (IntType != null) ? IntType.NamedValuesOnly : (DoubleType != null && DoubleType.NamedValuesOnly); }
        }

        /// <summary>The named values as (name, value); an empty name shows the number.</summary>
        private List<KeyValuePair<string, double>> NamedValues
        {
            get
            {
                List<KeyValuePair<string, double>> list = new List<KeyValuePair<string, double>>();
                if (IntType != null)
                {
                    foreach (KeyValuePair<string, int> nv in IntType.NamedValues)
                    {
                        list.Add(new KeyValuePair<string, double>(nv.Key, nv.Value));
                    }
                }
                else if (DoubleType != null)
                {
                    list.AddRange(DoubleType.NamedValues);
                }
                return list;
            }
        }

        /// <summary>A number in the type's digits, in the user's culture.</summary>
        public string FormatNumber(double value)
        {
            return (DoubleType != null) ? value.ToString("F" + DoubleType.Digits, CultureInfo.CurrentCulture) : value.ToString(CultureInfo.CurrentCulture);
        }

        /// <summary>How the editor shows a value: the name of a named value, else the number.</summary>
        public string TextOf(double value)
        {
            foreach (KeyValuePair<string, double> nv in NamedValues)
            {
                if (nv.Key != string.Empty && Math.Abs(nv.Value - value) < 1e-9)
                {
                    return nv.Key;
                }
            }
            return FormatNumber(value);
        }

        /// <summary>The texts of the named values, in the order the driver added them.</summary>
        public IList<string> NamedValueTexts
        {
            get
            {
                List<string> texts = new List<string>();
                foreach (KeyValuePair<string, double> nv in NamedValues)
                {
                    texts.Add((nv.Key != string.Empty) ? nv.Key : FormatNumber(nv.Value));
                }
                return texts;
            }
        }

        /// <summary>The number a text stands for: a named value's text or a number in range.</summary>
        public bool TryValue(string text, out double value)
        {
            value = 0.0;
            if (text == null)
            {
                return false;
            }
            foreach (KeyValuePair<string, double> nv in NamedValues)
            {
                string name = (nv.Key != string.Empty) ? nv.Key : FormatNumber(nv.Value);
                if (string.Equals(name, text.Trim(), StringComparison.OrdinalIgnoreCase))
                {
                    value = nv.Value;
                    return true;
                }
            }
            if (NamedValuesOnly || !double.TryParse(text, NumberStyles.Float, CultureInfo.CurrentCulture, out value))
            {
                return false;
            }
            if (IntType != null)
            {
                return value == Math.Round(value) && (IntType.Minimum == null || value >= IntType.Minimum) && (IntType.Maximum == null || value <= IntType.Maximum);
            }
            return (DoubleType.Minimum == null || value >= DoubleType.Minimum - 1e-9) && (DoubleType.Maximum == null || value <= DoubleType.Maximum + 1e-9);
        }

        /// <summary>Whether a text is a value the property takes.</summary>
        public bool Accepts(string text)
        {
            double value;
            if (m_Host is Host.StringProperty)
            {
                return text != null && text.Length <= ((Host.StringProperty)m_Host).Type.Length;
            }
            return IsNumeric && TryValue(text, out value);
        }

        /// <summary>The current value of the driver's property as the editor shows it; "" if none.</summary>
        public string ValueText
        {
            get
            {
                object value = (m_Host is Host.Property) ? ((Host.Property)m_Host).ValueObject : null;
                if (value == null)
                {
                    return string.Empty;
                }
                return (value is string) ? (string)value : TextOf(Convert.ToDouble(value));
            }
        }

        /// <summary>The range of a numeric property, e.g. "[-2.50...2.50 V]"; "" for others.</summary>
        public string RangeText
        {
            get
            {
                double? min = (IntType != null) ? IntType.Minimum : (DoubleType != null ? DoubleType.Minimum : null);
                double? max = (IntType != null) ? IntType.Maximum : (DoubleType != null ? DoubleType.Maximum : null);
                if (min == null || max == null)
                {
                    return string.Empty;
                }
                string unit = (IntType != null) ? IntType.Unit : DoubleType.Unit;
                return string.Format("[{0}...{1}{2}]", FormatNumber(min.Value), FormatNumber(max.Value), string.IsNullOrEmpty(unit) ? "" : " " + unit);
            }
        }

        #endregion

        public override string ToString()
        {
            return Path;
        }
    }

    public class ClientStringProperty : ClientSymbol, IStringProperty
    {
        internal ClientStringProperty(Host.Symbol host)
            : base(host)
        {
        }

        public string Value { get { return ((Host.StringProperty)m_Host).Value; } }
    }
}
