/*
 * Edits an alternative text through a three-entry combo box that also accepts typed text. The
 * provider hands an option's AText and display name to the view model in the resolved view's
 * DataContext. The view model maps the AText's state to a selected index: suppressed, default,
 * edit value, or -1 for typed text. Each change of SelectedIndex writes straight back to the
 * AText. Typed text is held in a buffer until SaveCommand runs or the edit-value entry is chosen
 * again.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Input;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.Models;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.Properties;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.SharedComponents;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.SharedComponents.Navigation;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Mvvm;
using Microsoft.Practices.ServiceLocation;

namespace Pelrenor.PersonalISOGEN.ISOGENControlPanel.EditProviders
{
    [GenericOptionEditProviderExport(Int32.MaxValue - 100)]
    internal class ComboBoxATextEditProvider : IGenericOptionEditProvider
    {
        public FrameworkElement GetViewInstance( IDisplayable alternativeText )
        {
            var view = ( FrameworkElement )ServiceLocator.Current.GetInstance( typeof( ComboBoxATextEditProviderView ) );
            var viewModel = ( ComboBoxATextEditProviderViewModel )view.DataContext;
            viewModel.AText = alternativeText.DisplayableItem as AText;
            viewModel.DisplayName = alternativeText.DisplayName;
            return view;
        }

        public bool Supports( IDisplayable alternativeText )
        {
            // The check is on the option itself, while GetViewInstance reads an AText from the
            // option's DisplayableItem.
            return alternativeText is AlternativeText;
        }
    }

    [Export]
    [PartCreationPolicy( CreationPolicy.NonShared )]
    internal class ComboBoxATextEditProviderViewModel : BindableBase
    {
        public ICommand SaveCommand { get; private set; }
        public ComboBoxATextEditProviderViewModel()
        {
            SaveCommand = new DelegateCommand( DoSaveCommand );
            _dropDownOpened = false;
        }

        private AText _aText;
        private ObservableCollection<string> _values;
        private string _previousValue;
        private string _writeBuffer;
        private string _displayName;

        /// <summary>
        /// These are positions of the entries in Values, which the AText setter builds in this same
        /// order. An index of -1 means no entry is selected because text was typed.
        /// </summary>
        private const int SUPPRESS_INDEX = 0;
        private const int DEFAULT_INDEX = 1;
        private const int EDITVALUE_INDEX = 2;

        private const int COMBO_SIZE = 3;

        private readonly string _suppress = "<" + Resources.AText_ComboItem_Suppress + ">";
        /// <summary>
        /// This label is appended to the AText's default text, so the default entry shows that
        /// text, then a space, then the bracketed label.
        /// </summary>
        private readonly string _default = " <" + Resources.AText_ComboItem_Default + ">";
        private readonly string _editValue = "<" + Resources.AText_ComboItem_EditValue + ">";

        public string DisplayName
        {
            get
            {
                if ( !string.IsNullOrEmpty( _displayName ) )
                {
                    return _displayName;
                }

                if ( _aText != null )
                {
                    return _aText.DisplayName;
                }

                return "";
            }

            set
            {
                // Null or empty values are ignored so an existing name is kept, but the change is
                // still announced.
                if ( !string.IsNullOrEmpty( value ) )
                {
                    _displayName = value;
                }
                OnPropertyChanged( () => DisplayName );
            }
        }

        public AText AText
        {
            get
            {
                return _aText;
            }

            set
            {
                _aText = value;
                // Values is rebuilt only after _aText is assigned, because DefaultText reads the
                // new AText. With a null AText the default entry is "".
                _values = new ObservableCollection <string>( new[] { _suppress, DefaultText, _editValue } );

                if ( _aText != null )
                {
                    if ( _aText.HasText )
                    {
                        // This is stored before SelectedIndex is set, so choosing the edit-value
                        // entry writes the current text and not an older one.
                        _previousValue = _aText.Text;

                        // HasText with an empty string means suppressed, a non-empty string means
                        // a user value, and no text means the default applies.
                        if ( string.IsNullOrEmpty( _aText.Text ) )
                        {
                            // Setting SelectedIndex runs its write-back switch. If the index
                            // equals the one left from the previous AText, it does nothing, not
                            // even notify.
                            SelectedIndex = SUPPRESS_INDEX;
                        }
                        else
                        {
                            SelectedIndex = EDITVALUE_INDEX;
                        }
                    }
                    else
                    {
                        SelectedIndex = DEFAULT_INDEX;
                    }
                }
                else
                {
                    SelectedIndex = DEFAULT_INDEX;
                }

                OnPropertyChanged( () => Values );

                if ( string.IsNullOrEmpty( _displayName ) )
                {
                    OnPropertyChanged( () => DisplayName );
                }

                OnPropertyChanged( () => IsDeprecated );
            }
        }

        public ObservableCollection<string> Values
        {
            get
            {
                return _values;
            }
        }

        public string Value
        {
            get
            {
                // The edit-value entry (index 2) has no text of its own and yields an empty
                // string. At -1 the AText's current text is shown.
                string value = string.Empty;

                if ( SelectedIndex == SUPPRESS_INDEX )
                {
                    value = _suppress;
                }
                else if ( SelectedIndex == DEFAULT_INDEX )
                {
                    value = DefaultText;
                }
                else if ( SelectedIndex == -1 )
                {
                    if ( _aText != null && _aText.HasText )
                    {
                        value = _aText.Text;
                    }
                }

                return value;
            }

            set
            {
                // A value that arrives while the edit-value entry is selected switches to
                // typed-text mode (-1), and that value itself is not stored.
                if ( SelectedIndex == EDITVALUE_INDEX )
                {
                    SelectedIndex = -1;
                }
                else if ( SelectedIndex == -1 && _aText != null && value != null )
                {
                    // Typed text is only buffered. For example, typing "ABC" at -1 leaves the
                    // AText unchanged until SaveCommand copies "ABC" into it, or until reselecting
                    // index 2 promotes it and writes it.
                    _previousValue = value;
                    _writeBuffer = value;
                }
            }
        }

        private int _selectedIndex = -1;
        public int SelectedIndex
        {
            get
            {
                return _selectedIndex;
            }

            set
            {
                if ( _selectedIndex != value )
                {
                    _selectedIndex = value;

                    switch ( _selectedIndex )
                    {
                        case SUPPRESS_INDEX:
                            // Choosing suppress or default throws away any unsaved typed text. An
                            // empty Text is what the AText setter reads back as suppressed.
                            _writeBuffer = null;

                            if ( _aText != null )
                            {
                                _aText.Text = string.Empty;
                            }

                            break;
                        case DEFAULT_INDEX:
                            _writeBuffer = null;

                            if ( _aText != null )
                            {
                                _aText.RemoveText();
                            }

                            break;
                        case EDITVALUE_INDEX:
                            // A pending buffer becomes the remembered value first, so reselecting
                            // the edit-value entry commits the last typed text.
                            if ( _writeBuffer != null )
                            {
                                _previousValue = _writeBuffer;
                                _writeBuffer = null;
                            }

                            if ( _aText != null && _previousValue != null )
                            {
                                _aText.Text = _previousValue;
                            }

                            break;
                        case -1:
                            //typed in
                            break;
                    }

                    OnPropertyChanged( () => SelectedIndex );
                    OnPropertyChanged( () => CanInputText );
                }
            }
        }

        private bool _dropDownOpened;

        public bool DropDownOpened
        {
            set
            {
                _dropDownOpened = value;
                // Changing the drop-down state re-evaluates CanInputText, which allows input while
                // the list is open even when an entry is selected.
                OnPropertyChanged( () => CanInputText );
            }

            get
            {
                return _dropDownOpened;
            }
        }

        public bool CanInputText
        {
            get
            {
                return ( SelectedIndex == -1 || DropDownOpened );
            }
        }

        public bool IsDeprecated
        {
            get
            {
                return ( _aText == null || _aText.Deprecated );
            }
        }

        private string DefaultText
        {
            get
            {
                if ( _aText != null )
                {
                    return _aText.DefaultText + _default;
                }
                else
                {
                    return "";
                }
            }
        }

        private void DoSaveCommand()
        {
            // Without pending typed text this does nothing, so a second save writes nothing more.
            if ( _aText != null && _writeBuffer != null )
            {
                _aText.Text = _writeBuffer;
                _writeBuffer = null;
            }
        }
    }
}
