/*
 * Holds the display name and path property for a path editor and tells the view which browse
 * dialog to open. BrowseDialogType is derived from the property's validation rule, so the Property
 * setter raises it along with Property itself.
 */
using System;
using System.ComponentModel.Composition;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.Models;
using Pelrenor.PersonalISOGEN.ProjectManagerNet.Configuration;
using Microsoft.Practices.Prism.Mvvm;

namespace Pelrenor.PersonalISOGEN.ISOGENControlPanel.EditProviders
{
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    class PathOptionEditProviderViewModel : BindableBase
    {
        #region Private Fields
        private string _displayName;
        private StyleProperty _property;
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
                _property = value;
                OnPropertyChanged(() => Property);
                OnPropertyChanged(() => BrowseDialogType);
            }
        }

        public string BrowseDialogType
        {
            get
            {
                // With no property assigned, the save-file dialog is the default.
                if (_property == null)
                    return "SaveFile";

                // Input file paths open an existing file, output file paths save one, and
                // directory or general path rules pick a folder. Any other rule throws.
                switch (_property.Descriptor.ValidationType)
                {
                    case ValidValuesTypes.VALIDATIONRULE_FILEPATH_INPUT:
                        return "OpenFile";
                    case ValidValuesTypes.VALIDATIONRULE_FILEPATH_OUTPUT:
                        return "SaveFile";
                    case ValidValuesTypes.VALIDATIONRULE_DIRECTORY:
                    case ValidValuesTypes.VALIDATIONRULE_PATH:
                        return "Folder";
                    default:
                        throw new NotImplementedException("Unsupported Validation Type");
                }
            }
        }

        #endregion
    }
}
