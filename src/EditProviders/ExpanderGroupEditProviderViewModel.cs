/*
 * Exposes a bindable list of displayable options for a view to bind to. The NonShared policy makes
 * MEF create a fresh instance for each import, so one list is never shared between two views.
 */
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.SharedComponents.Navigation;
using Microsoft.Practices.Prism.Mvvm;

namespace Pelrenor.PersonalISOGEN.ISOGENControlPanel.EditProviders
{
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    class ExpanderGroupEditProviderViewModel : BindableBase
    {
        #region Constructor
        [ImportingConstructor]
        public ExpanderGroupEditProviderViewModel()
        {
        }
        #endregion

        #region Properties
        private ObservableCollection<IDisplayable> _options;
        public ObservableCollection<IDisplayable> Options
        {
            get { return _options;}
            set
            {
                // The setter does not compare old and new values, so assigning the same collection
                // again still raises the notification.
                _options = value;
                OnPropertyChanged(() => Options);
            }
        }
        #endregion
    }
}
