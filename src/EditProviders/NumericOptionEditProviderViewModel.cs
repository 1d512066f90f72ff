/*
 * Presents a numeric style property in display units and writes edits back in internal units. The
 * constructor subscribes to the units service's display format changes, and assigning Property
 * subscribes to the property's changes. Both events route into NotifyChanges, which raises every
 * derived value again, because each one is computed on demand from the property and the units
 * service. Value, Minimum and Maximum convert between internal and display units, and integer
 * properties are rounded on the way back.
 */
using System;
using System.ComponentModel.Composition;
using System.Windows.Controls;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.Models;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.SharedComponents;
using Pelrenor.PersonalISOGEN.ProjectManagerNet.Configuration;
using Microsoft.Practices.Prism.Mvvm;
using Microsoft.Practices.Prism.Regions;

namespace Pelrenor.PersonalISOGEN.ISOGENControlPanel.EditProviders
{
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    class NumericOptionEditProviderViewModel : BindableBase
    {
        #region Private Fields
        private string _displayName;
        private StyleProperty _property;

        /// <summary>
        /// The units service is required: the constructor subscribes to its event at once, so a
        /// null service throws there.
        /// </summary>
        private readonly IUnitsService _unitsService;
        #endregion

        #region Constructor
        [ImportingConstructor]
        public NumericOptionEditProviderViewModel(IUnitsService unitsService)
        {
            _unitsService = unitsService;
            _unitsService.DisplayFormatChanged += _unitsService_DisplayFormatChanged;
        }

        void _unitsService_DisplayFormatChanged(object sender, EventArgs e)
        {
            NotifyChanges();
        }
        #endregion

        #region Properties
        public string DisplayName
        {
            get { return _displayName; }
            set
            {
                _displayName = value;
                OnPropertyChanged(() => DisplayName);
            }
        }

        public StyleProperty Property
        {
            get { return _property; }
            set
            {
                // The assigned property must not be null, because the change handler is attached
                // to it straight away.
                _property = value;
                _property.PropertyChanged += _property_PropertyChanged;
                OnPropertyChanged(()=>Property);
                NotifyChanges();
            }
        }

        void _property_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            NotifyChanges();
        }

        /// <summary>
        /// All five values are raised together, since any of them may change when the property
        /// value, its descriptor or the display format changes.
        /// </summary>
        private void NotifyChanges()
        {
            OnPropertyChanged(() => DecimalDigits);
            OnPropertyChanged(() => Minimum);
            OnPropertyChanged(() => Maximum);
            OnPropertyChanged(() => Value);
            OnPropertyChanged(() => Units);
        }

        public double? Value
        {
            get
            {
                if (_property == null)
                    return null;

                double internalValue;
                // A boxed int cannot be unboxed directly to double, so integer values are unboxed
                // as int first and then widened.
                if (_property.Descriptor.DataType == StyleConfigurationProperty.DataTypes.INTEGER)
                {
                    int intValue = (int)_property.Value;
                    internalValue = intValue;
                }
                else
                    internalValue = (double)_property.Value;

                // The stored value is in internal units; the returned value is what the editor
                // shows.
                return _unitsService.ConvertToDisplayUnits(internalValue, _property.Descriptor.UnitsType);
            }
            set
            {
                if (_property == null)
                    return;
                // A null from the editor clears the property rather than being converted.
                if (value == null)
                    _property.Value = null;
                else
                {
                    // Converts back to internal units before storing. For integers, Math.Round
                    // rounds halves to even by default, so 6.5 stores 6 and 7.5 stores 8.
                    double internalValue = _unitsService.ConvertToInternalUnits((double)value,
                        _property.Descriptor.UnitsType);

                    // Rounded, as the conversion can give 6.999... for 7.
                    if (_property.Descriptor.DataType == StyleConfigurationProperty.DataTypes.INTEGER)
                        _property.Value = (int)Math.Round(internalValue);
                    else
                        _property.Value = internalValue;
                }
            }
        }

        public double Minimum
        {
            get
            {
                // Double.MinValue stands for no lower bound and is returned as it is, never passed
                // through unit conversion.
                double min = Double.MinValue;
                if (_property != null && _property.Descriptor.ReadOnly)
                {
                    // Because Telerik scrunches the value in the editor field to the range of Minimum & Maximum values,
                    // we lose the ability to show read-only values outside the range. To overcome this,
                    // we treat the value as the minimum value until the control supports read-only values.
                    var value = this.Value;
                    return value == null ? min : (double)value;
                }

                // Bounds come from the descriptor only under range validation. The cast matches
                // the data type: an integer descriptor is read as IntStylePropertyDescriptor and a
                // real one as DoubleStylePropertyDescriptor.
                if (_property != null && _property.Descriptor.ValidationType == ValidValuesTypes.VALIDATIONRULE_RANGE)
                {
                    switch (_property.Descriptor.DataType)
                    {
                        case StyleConfigurationProperty.DataTypes.INTEGER:
                            min = ((IntStylePropertyDescriptor)_property.Descriptor).LowerBound;
                            break;
                        case StyleConfigurationProperty.DataTypes.REAL:
                            min = ((DoubleStylePropertyDescriptor)_property.Descriptor).LowerBound;
                            break;
                    }
                }
                // A bound equal to Double.MinValue cannot be told apart from no bound, so it is
                // also returned unconverted. Any other bound, such as a lower bound of 0, is
                // converted to display units just as Value is.
                if (min == Double.MinValue)
                    return min;
                return _unitsService.ConvertToDisplayUnits(min, _property.Descriptor.UnitsType);
            }
        }

        public double Maximum
        {
            get
            {
                // As in Minimum, Double.MaxValue marks an open upper end and skips conversion.
                double max = Double.MaxValue;
                if (_property != null && _property.Descriptor.ReadOnly)
                {
                    // Because Telerik scrunches the value in the editor field to the range of Minimum & Maximum values,
                    // we lose the ability to show read-only values outside the range. To overcome this,
                    // we treat the value as the maximum value until the control supports read-only values.
                    var value = this.Value;
                    return value == null ? max : (double)value;
                }

                if (_property != null && _property.Descriptor.ValidationType == ValidValuesTypes.VALIDATIONRULE_RANGE)
                {
                    switch (_property.Descriptor.DataType)
                    {
                        case StyleConfigurationProperty.DataTypes.INTEGER:
                            max = ((IntStylePropertyDescriptor)_property.Descriptor).UpperBound;
                            break;
                        case StyleConfigurationProperty.DataTypes.REAL:
                            max = ((DoubleStylePropertyDescriptor)_property.Descriptor).UpperBound;
                            break;
                    }
                }
                if (max == Double.MaxValue)
                    return max;
                return _unitsService.ConvertToDisplayUnits(max, _property.Descriptor.UnitsType);
            }
        }

        /// <summary>
        /// Integers show no decimal places and real values show two; with no property assigned the
        /// editor also shows none.
        /// </summary>
        public int DecimalDigits
        {
            get
            {
                if (_property == null)
                    return 0;

                if (_property.Descriptor.DataType == StyleConfigurationProperty.DataTypes.INTEGER)
                    return 0;

                return 2;
            }
        }

        public string Units
        {
            get
            {
                if (_property == null)
                    return "";

                // The unit label comes from the same units service used for conversion, and
                // NotifyChanges raises it again when the display format changes.
                return _unitsService.GetUnits(_property.Descriptor.UnitsType);
            }
        }
        #endregion

    }
}
