/*
 * Defines how each style property is typed and presented. A factory picks a subclass by the
 * configured data type, and each subclass converts between the text stored in the style and a
 * typed value through Parse and Format, always in the invariant culture. A property without a
 * configuration entry becomes a visible, writable string with no valid values. Valid values and
 * their image keys are copied once, when the descriptor is built. Drawings are resolved on every
 * read through StyleImages, whose Resolver must be set before any image appears.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows.Media;
using Pelrenor.PersonalISOGEN.ProjectManagerNet.Configuration;

namespace Pelrenor.PersonalISOGEN.ISOGENControlPanel.Models
{
    /// <summary>
    /// Turns gallery image keys into drawings. The configuration keeps image keys as strings; the
    /// start sets Resolver (for example to IGalleryImageService.GetImage). Without it images are null.
    /// </summary>
    public static class StyleImages
    {
        /// <summary>
        /// One static resolver serves every descriptor and valid value.
        /// </summary>
        public static Func<string, Drawing> Resolver { get; set; }

        public static Drawing Resolve(string key)
        {
            Func<string, Drawing> resolver = Resolver;
            // A null or empty key, or a missing resolver, gives null without calling the resolver.
            return string.IsNullOrEmpty(key) || resolver == null ? null : resolver(key);
        }
    }

    /// <summary>
    /// One valid value of a property: the value stored in the style, its display name and image.
    /// </summary>
    public class ValidValue
    {
        public ValidValue(string value, string displayName, string imageKey)
        {
            Value = value;
            DisplayName = displayName;
            ImageKey = imageKey;
        }

        public string Value { get; private set; }
        public string DisplayName { get; private set; }
        public string ImageKey { get; private set; }

        public Drawing Image
        {
            // The drawing is resolved on each read, not cached, so a Resolver set later still
            // takes effect.
            get { return StyleImages.Resolve(ImageKey); }
        }

        public override string ToString()
        {
            return DisplayName;
        }
    }

    /// <summary>
    /// Describes a style property: its type, validation, default, visibility and ISOGEN option
    /// switch. Values are typed: string (String, PATH), bool, int or double.
    /// </summary>
    public class StylePropertyDescriptor
    {
        protected StylePropertyDescriptor(StyleConfigurationProperty configuration, string name)
        {
            Configuration = configuration;
            Name = name;
            DisplayName = configuration == null ? name : configuration.DisplayName;
            // The list is copied at construction; later changes to the configuration's valid
            // values are not seen.
            ValidValues = new ReadOnlyCollection<ValidValue>(configuration == null
                ? new List<ValidValue>()
                : configuration.ValidValues.Select(v => new ValidValue(v.Value, v.DisplayName, v.ImageKey)).ToList());
        }

        /// <summary>The descriptor for a configured property, or a plain string one for a property only found in the file.</summary>
        public static StylePropertyDescriptor Create(StyleConfigurationProperty configuration, string name)
        {
            // A missing configuration counts as String. Any data type not listed here, String and
            // PATH among them, gets the string descriptor.
            StyleConfigurationProperty.DataTypes type = configuration == null ? StyleConfigurationProperty.DataTypes.String : configuration.DataType;
            switch (type)
            {
                case StyleConfigurationProperty.DataTypes.Bool:
                    return new BooleanStylePropertyDescriptor(configuration, name);
                case StyleConfigurationProperty.DataTypes.Int:
                    return new IntStylePropertyDescriptor(configuration, name);
                case StyleConfigurationProperty.DataTypes.REAL:
                    return new DoubleStylePropertyDescriptor(configuration, name);
                default:
                    return new StringStylePropertyDescriptor(configuration, name);
            }
        }

        /// <summary>The configuration entry, or null for a property only found in the file.</summary>
        public StyleConfigurationProperty Configuration { get; private set; }
        public string Name { get; private set; }
        public string DisplayName { get; private set; }

        public StyleConfigurationProperty.DataTypes DataType
        {
            get { return Configuration == null ? StyleConfigurationProperty.DataTypes.String : Configuration.DataType; }
        }

        public ValidValuesTypes ValidationType
        {
            get { return Configuration == null ? ValidValuesTypes.None : Configuration.ValidationType; }
        }

        public bool Visible
        {
            // Without configuration, Visible is true and ReadOnly is false, so properties found
            // only in the file appear and can be edited.
            get { return Configuration == null || Configuration.Visible; }
        }

        public bool ReadOnly
        {
            get { return Configuration != null && Configuration.ReadOnly; }
        }

        public int ISOGENOptionSwitch
        {
            get { return Configuration == null ? 0 : Configuration.ISOGENOptionSwitch; }
        }

        public int ISOGENOptionSwitchPosition
        {
            get { return Configuration == null ? 0 : Configuration.ISOGENOptionSwitchPosition; }
        }

        public int ISOGENOptionSwitchLength
        {
            get { return Configuration == null ? 0 : Configuration.ISOGENOptionSwitchLength; }
        }

        public string UnitsType
        {
            get { return Configuration == null ? string.Empty : Configuration.UnitsType; }
        }

        /// <summary>The valid values (values as stored in the style).</summary>
        public IList<ValidValue> ValidValues { get; private set; }

        /// <summary>The typed default value.</summary>
        public object DefaultValue
        {
            // The default is parsed on each read. A missing configuration parses null, giving ""
            // for strings, false for bool and 0 for numbers.
            get { return Parse(Configuration == null ? null : Configuration.DefaultValue); }
        }

        /// <summary>The gallery image keys of this property.</summary>
        public virtual IList<string> ImageKeys
        {
            // Keys are listed in valid-value order, and entries without a key are skipped.
            get { return ValidValues.Where(v => v.ImageKey != null).Select(v => v.ImageKey).ToList(); }
        }

        public IEnumerable<Drawing> Images
        {
            // A key that is empty, or a resolver that is not set, yields a null entry in this
            // list.
            get { return ImageKeys.Select(StyleImages.Resolve).ToList(); }
        }

        /// <summary>The typed value of a text as stored in the style.</summary>
        public virtual object Parse(string text)
        {
            // The base class keeps the text unchanged and turns null into "".
            return text ?? string.Empty;
        }

        /// <summary>The text stored in the style for a typed value.</summary>
        public virtual string Format(object value)
        {
            return Convert.ToString(value, CultureInfo.InvariantCulture) ?? string.Empty;
        }
    }

    public class StringStylePropertyDescriptor : StylePropertyDescriptor
    {
        public StringStylePropertyDescriptor(StyleConfigurationProperty configuration, string name)
            : base(configuration, name)
        {
        }
    }

    public class BooleanStylePropertyDescriptor : StylePropertyDescriptor
    {
        public BooleanStylePropertyDescriptor(StyleConfigurationProperty configuration, string name)
            : base(configuration, name)
        {
            // The first valid value that parses as true supplies the true image. With values "1"
            // and "0", the key of "1" becomes TrueImageKey. The result is null when no value
            // matches.
            TrueImageKey = ValidValues.Where(v => true.Equals(Parse(v.Value))).Select(v => v.ImageKey).FirstOrDefault();
            FalseImageKey = ValidValues.Where(v => false.Equals(Parse(v.Value))).Select(v => v.ImageKey).FirstOrDefault();
        }

        public string TrueImageKey { get; private set; }
        public string FalseImageKey { get; private set; }

        public Drawing TrueImage
        {
            get { return StyleImages.Resolve(TrueImageKey); }
        }

        public Drawing FalseImage
        {
            get { return StyleImages.Resolve(FalseImageKey); }
        }

        public override IList<string> ImageKeys
        {
            // The true key comes first, then the false key, and missing keys are left out.
            get { return new[] { TrueImageKey, FalseImageKey }.Where(k => k != null).ToList(); }
        }

        public override object Parse(string text)
        {
            bool value;
            // bool.TryParse accepts "true" and "false" in any case. Beyond that, only "1" is true,
            // so "0", "" and "yes" all give false.
            return bool.TryParse(text, out value) ? value : text == "1";
        }

        public override string Format(object value)
        {
            // Always writes "True" or "False", so a stored "1" is written back as "True".
            return Convert.ToBoolean(value, CultureInfo.InvariantCulture) ? "True" : "False";
        }
    }

    public class IntStylePropertyDescriptor : StylePropertyDescriptor
    {
        public IntStylePropertyDescriptor(StyleConfigurationProperty configuration, string name)
            : base(configuration, name)
        {
            // A missing bound means the full int range. Bound text that is not an integer makes
            // int.Parse throw here. Parse and Format do not apply these bounds.
            LowerBound = configuration == null || configuration.LowerBound == null ? int.MinValue : int.Parse(configuration.LowerBound, CultureInfo.InvariantCulture);
            UpperBound = configuration == null || configuration.UpperBound == null ? int.MaxValue : int.Parse(configuration.UpperBound, CultureInfo.InvariantCulture);
        }

        public int LowerBound { get; private set; }
        public int UpperBound { get; private set; }

        public override object Parse(string text)
        {
            int value;
            // Text that is not an integer gives 0: "12" gives 12, while "1.5" and "" give 0.
            return int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : 0;
        }

        public override string Format(object value)
        {
            // Convert.ToInt32 rounds a double to the nearest even, so 2.5 is written as "2". An
            // out-of-range value throws.
            return Convert.ToInt32(value, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
        }
    }

    public class DoubleStylePropertyDescriptor : StylePropertyDescriptor
    {
        public DoubleStylePropertyDescriptor(StyleConfigurationProperty configuration, string name)
            : base(configuration, name)
        {
            // A missing bound means the full double range. Parse and Format do not apply these
            // bounds.
            LowerBound = configuration == null || configuration.LowerBound == null ? double.MinValue : double.Parse(configuration.LowerBound, CultureInfo.InvariantCulture);
            UpperBound = configuration == null || configuration.UpperBound == null ? double.MaxValue : double.Parse(configuration.UpperBound, CultureInfo.InvariantCulture);
        }

        public double LowerBound { get; private set; }
        public double UpperBound { get; private set; }

        public override object Parse(string text)
        {
            double value;
            // NumberStyles.Float allows a sign, a decimal point and an exponent but no thousands
            // separator, so "1e3" gives 1000 and "1,5" gives 0.0.
            return double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : 0.0;
        }

        public override string Format(object value)
        {
            // The "R" format writes text that parses back to the same double, for example 0.1 as
            // "0.1".
            return Convert.ToDouble(value, CultureInfo.InvariantCulture).ToString("R", CultureInfo.InvariantCulture);
        }
    }
}
