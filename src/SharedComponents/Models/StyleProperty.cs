using System.ComponentModel;

namespace Pelrenor.PersonalISOGEN.ISOGENControlPanel.Models
{
    /// <summary>
    /// One property of a style node. Value is typed by the descriptor; setting it writes the
    /// style and raises PropertyChanged for "Value" and "ExpandedValue".
    /// </summary>
    public class StyleProperty : INotifyPropertyChanged
    {
        private readonly StyleNode _node;

        internal StyleProperty(StyleNode node, string name, StylePropertyDescriptor descriptor)
        {
            _node = node;
            Name = name;
            Descriptor = descriptor;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public string Name { get; private set; }

        /// <summary>The dotted path of the property (with indices inside collections).</summary>
        public string Id
        {
            get { return string.IsNullOrEmpty(_node.NodePath) ? Name : _node.NodePath + "." + Name; }
        }

        public StylePropertyDescriptor Descriptor { get; private set; }

        /// <summary>The node this property belongs to.</summary>
        public StyleNode Node
        {
            get { return _node; }
        }

        /// <summary>The typed value; setting null stores the default value.</summary>
        public object Value
        {
            get { return Descriptor.Parse(_node.Section.GetValue(Name)); }
            set { _node.Section.SetValue(Name, Descriptor.Format(value ?? Descriptor.DefaultValue)); }
        }

        /// <summary>The value as text with its $(NAME) macros replaced.</summary>
        public string ExpandedValue
        {
            get { return _node.Section.Style.ReplaceMacrosWithStrings(Descriptor.Format(Value)); }
        }

        internal void RaiseValueChanged()
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs("Value"));
                handler(this, new PropertyChangedEventArgs("ExpandedValue"));
            }
        }

        public override string ToString()
        {
            return Descriptor.Format(Value);
        }
    }
}
