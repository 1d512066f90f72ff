// Stand-in for the ProjectManagerNet library (Pelrenor.PersonalISOGEN.ProjectManagerNet.Configuration): written from this project's callers.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace Pelrenor.PersonalISOGEN.ProjectManagerNet.Configuration
{
    /// <summary>
    /// How the value of a style property is validated. Two spellings of one rule share a value.
    /// </summary>
    public enum ValidValuesTypes
    {
        None = 0,
        Defaults,
        MinMaxRange,
        VALIDATIONRULE_RANGE = MinMaxRange,
        CommentRichText,
        Text,
        VALIDATIONRULE_FILEPATH_INPUT,
        VALIDATIONRULE_FILEPATH_OUTPUT,
        VALIDATIONRULE_DIRECTORY,
        VALIDATIONRULE_PATH
    }

    /// <summary>
    /// One entry of a property's list of valid values.
    /// </summary>
    public class StyleConfigurationValidValue
    {
        public StyleConfigurationValidValue(string value, string displayName, string imageKey)
        {
            Value = value;
            DisplayName = string.IsNullOrEmpty(displayName) ? value : displayName;
            ImageKey = string.IsNullOrEmpty(imageKey) ? null : imageKey;
        }

        public string Value { get; private set; }
        public string DisplayName { get; private set; }
        /// <summary>Gallery image key, or null.</summary>
        public string ImageKey { get; private set; }
    }

    /// <summary>
    /// The description of one style property, read from a &lt;Property&gt; element of the style configuration.
    /// </summary>
    public class StyleConfigurationProperty
    {
        /// <summary>Data type of a property. Two spellings of one type share a value.</summary>
        public enum DataTypes
        {
            String = 0,
            Bool,
            Boolean = Bool,
            Int,
            Integer = Int,
            INTEGER = Int,
            REAL,
            Double = REAL,
            PATH
        }

        internal StyleConfigurationProperty(XElement element)
        {
            Path = (string)element.Attribute("Path");
            Name = Path.Substring(Path.LastIndexOf('.') + 1);
            DisplayName = (string)element.Attribute("DisplayName") ?? Name;
            DataType = ParseEnum((string)element.Attribute("DataType"), DataTypes.String);
            ValidationType = ParseEnum((string)element.Attribute("ValidationType"), ValidValuesTypes.None);
            DefaultValue = (string)element.Attribute("Default") ?? string.Empty;
            Visible = (bool?)element.Attribute("Visible") ?? true;
            ReadOnly = (bool?)element.Attribute("ReadOnly") ?? false;
            ISOGENOptionSwitch = (int?)element.Attribute("Switch") ?? 0;
            ISOGENOptionSwitchPosition = (int?)element.Attribute("SwitchPosition") ?? 0;
            ISOGENOptionSwitchLength = (int?)element.Attribute("SwitchLength") ?? 0;
            UnitsType = (string)element.Attribute("UnitsType") ?? string.Empty;
            LowerBound = (string)element.Attribute("Min");
            UpperBound = (string)element.Attribute("Max");
            ValidValues = new ReadOnlyCollection<StyleConfigurationValidValue>(element.Elements("ValidValue")
                .Select(v => new StyleConfigurationValidValue((string)v.Attribute("Value"), (string)v.Attribute("DisplayName"), (string)v.Attribute("Image")))
                .ToList());
        }

        /// <summary>Dotted path without collection indices, e.g. "Drawing.Controls.Units".</summary>
        public string Path { get; private set; }
        public string Name { get; private set; }
        public string DisplayName { get; private set; }
        public DataTypes DataType { get; private set; }
        public ValidValuesTypes ValidationType { get; private set; }
        /// <summary>The default value as it is written in a style file.</summary>
        public string DefaultValue { get; private set; }
        public bool Visible { get; private set; }
        public bool ReadOnly { get; private set; }
        public int ISOGENOptionSwitch { get; private set; }
        public int ISOGENOptionSwitchPosition { get; private set; }
        public int ISOGENOptionSwitchLength { get; private set; }
        public string UnitsType { get; private set; }
        /// <summary>Lower bound as written, or null.</summary>
        public string LowerBound { get; private set; }
        /// <summary>Upper bound as written, or null.</summary>
        public string UpperBound { get; private set; }
        public ReadOnlyCollection<StyleConfigurationValidValue> ValidValues { get; private set; }

        /// <summary>
        /// Returns null when the text is a valid value of this property, otherwise why it is not.
        /// </summary>
        public string Validate(string text)
        {
            double number;
            bool flag;
            switch (DataType)
            {
                case DataTypes.Bool:
                    return bool.TryParse(text, out flag) || text == "0" || text == "1" ? null : "not a Boolean";
                case DataTypes.Int:
                case DataTypes.REAL:
                    var style = DataType == DataTypes.Int ? NumberStyles.Integer : NumberStyles.Float;
                    if (!double.TryParse(text, style, CultureInfo.InvariantCulture, out number))
                        return DataType == DataTypes.Int ? "not an integer" : "not a number";
                    if ((LowerBound != null && number < double.Parse(LowerBound, CultureInfo.InvariantCulture))
                        || (UpperBound != null && number > double.Parse(UpperBound, CultureInfo.InvariantCulture)))
                        return "out of range";
                    break;
            }
            if (ValidationType == ValidValuesTypes.Defaults && ValidValues.Count > 0 && ValidValues.All(v => v.Value != text))
                return "not one of the valid values";
            return null;
        }

        private static T ParseEnum<T>(string text, T fallback) where T : struct
        {
            T result;
            return !string.IsNullOrEmpty(text) && Enum.TryParse(text, true, out result) ? result : fallback;
        }
    }
}
