using System.ComponentModel;
using System.Globalization;
using Pelrenor.PersonalISOGEN.ProjectManagerNet.Configuration;
using Pelrenor.PersonalISOGEN.ProjectManagerNet.StyleHandling;

namespace Pelrenor.PersonalISOGEN.ISOGENControlPanel.Models
{
    /// <summary>
    /// An alternative text (A-text) of ISOGEN: a default text from the configuration that a style
    /// may replace with its own text. An empty own text suppresses the text.
    /// </summary>
    public class AText : INotifyPropertyChanged
    {
        private readonly Style _style;
        private readonly StyleConfigurationAText _configuration;

        internal AText(Style style, int isogenId, StyleConfigurationAText configuration)
        {
            _style = style;
            IsogenId = isogenId;
            _configuration = configuration;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public int IsogenId { get; private set; }

        /// <summary>The style path of this A-text, e.g. "AlternativeTexts.12".</summary>
        public string Path
        {
            get { return Style.AlternativeTextsSection + "." + IsogenId.ToString(CultureInfo.InvariantCulture); }
        }

        public string DisplayName
        {
            get { return _configuration == null ? IsogenId.ToString(CultureInfo.InvariantCulture) : _configuration.DisplayName; }
        }

        public string DefaultText
        {
            get { return _configuration == null ? string.Empty : _configuration.DefaultText; }
        }

        /// <summary>True for A-texts the configuration marks deprecated or does not describe.</summary>
        public bool Deprecated
        {
            get { return _configuration == null || _configuration.Deprecated; }
        }

        /// <summary>True when the style holds its own text (which may be empty: suppressed).</summary>
        public bool HasText
        {
            get { return _style.GetAlternativeText(IsogenId) != null; }
        }

        /// <summary>The style's own text, or the default text when it has none.</summary>
        public string Text
        {
            get { return _style.GetAlternativeText(IsogenId) ?? DefaultText; }
            set { _style.SetAlternativeText(IsogenId, value ?? string.Empty); }
        }

        /// <summary>Drops the style's own text, so the default text applies again.</summary>
        public void RemoveText()
        {
            _style.RemoveAlternativeText(IsogenId);
        }

        internal void RaiseTextChanged()
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs("Text"));
                handler(this, new PropertyChangedEventArgs("HasText"));
            }
        }
    }
}
