using System;
using System.ComponentModel.Composition;

namespace Pelrenor.PersonalISOGEN.ISOGENControlPanel.SharedComponents
{
    /// <summary>
    /// Converts option values between the units the style stores (millimetres) and the units the
    /// user chose for display.
    /// </summary>
    public interface IUnitsService
    {
        /// <summary>The chosen display units for lengths: "mm" or "in".</summary>
        string DisplayUnits { get; set; }

        /// <summary>Raised when <see cref="DisplayUnits"/> changes.</summary>
        event EventHandler DisplayFormatChanged;

        double ConvertToDisplayUnits(double value, string unitsType);

        double ConvertToInternalUnits(double value, string unitsType);

        /// <summary>The label of the units a value of this units type is displayed in.</summary>
        string GetUnits(string unitsType);
    }

    /// <summary>
    /// Lengths (units type "du", drawing units) are converted between millimetres and the display
    /// units; values of any other units type are shown as stored.
    /// </summary>
    [Export(typeof(IUnitsService))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class UnitsService : IUnitsService
    {
        public const string DrawingUnitsType = "du";
        public const string Millimetres = "mm";
        public const string Inches = "in";
        private const double MillimetresPerInch = 25.4;

        private string _displayUnits = Millimetres;

        public event EventHandler DisplayFormatChanged;

        public string DisplayUnits
        {
            get { return _displayUnits; }
            set
            {
                string units = string.Equals(value, Inches, StringComparison.OrdinalIgnoreCase) ? Inches : Millimetres;
                if (units == _displayUnits)
                    return;
                _displayUnits = units;
                var handler = DisplayFormatChanged;
                if (handler != null)
                    handler(this, EventArgs.Empty);
            }
        }

        public double ConvertToDisplayUnits(double value, string unitsType)
        {
            return IsConvertedLength(unitsType) ? value / MillimetresPerInch : value;
        }

        public double ConvertToInternalUnits(double value, string unitsType)
        {
            return IsConvertedLength(unitsType) ? value * MillimetresPerInch : value;
        }

        public string GetUnits(string unitsType)
        {
            if (IsLength(unitsType))
                return _displayUnits;
            return unitsType ?? "";
        }

        private static bool IsLength(string unitsType)
        {
            return string.Equals(unitsType, DrawingUnitsType, StringComparison.OrdinalIgnoreCase);
        }

        private bool IsConvertedLength(string unitsType)
        {
            return IsLength(unitsType) && _displayUnits == Inches;
        }
    }
}
