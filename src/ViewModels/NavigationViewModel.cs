/*
 * Exposes the top-level categories of the shared navigation hierarchy and binds the selected
 * category both ways to INavigationStateService. The CanChangeCategory command receives
 * SelectionChanged arguments. It records a pending selection and marks as handled any change that
 * only removes the current category, while the SelectedCategory setter clears that pending record.
 */
namespace Pelrenor.PersonalISOGEN.ISOGENControlPanel.ViewModels
{
    using System.ComponentModel;
    using System.ComponentModel.Composition;
    using System.Collections.Generic;
    using Pelrenor.PersonalISOGEN.ISOGENControlPanel.SharedComponents;
    using System.Windows.Controls;
    using System.Windows.Input;
    using Microsoft.Practices.Prism.Commands;
    using Microsoft.Practices.Prism.Mvvm;
    using Pelrenor.PersonalISOGEN.ISOGENControlPanel.SharedComponents.Navigation;

    [Export]
    internal class NavigationViewModel : BindableBase
    {
        private readonly INavigationStateService _navigationState;
        /// <summary>
        /// The first item added by the latest selection change; null until then and after each
        /// SelectedCategory assignment.
        /// </summary>
        private object _aboutToBeSelected;

        public IEnumerable<Category> Categories
        {
            get
            {
                return _navigationState.Hierarchy.Children;
            }
        }

        public Category SelectedCategory
        {
            get
            {
                return _navigationState.SelectedCategory;
            }
            set
            {
                _navigationState.SelectedCategory = value;
                _aboutToBeSelected = null;
            }
        }

        public ICommand CanChangeCategory { get; private set; }

        [ImportingConstructor]
        public NavigationViewModel(INavigationStateService navigationState)
        {
            _navigationState = navigationState;
            _navigationState.PropertyChanged += OnNavigationStatePropertyChanged;

            CanChangeCategory = new DelegateCommand<SelectionChangedEventArgs>(OnCanChangeCategory);
        }

        private void OnCanChangeCategory(SelectionChangedEventArgs obj)
        {
            if (obj.AddedItems.Count > 0)
            {
                _aboutToBeSelected = obj.AddedItems[0];
            }

            // Example: deselecting the current category with nothing added and no pending
            // selection sets Handled, which stops the routed event from reaching later handlers.
            if (obj.RemovedItems.Count > 0 && _aboutToBeSelected == null && obj.RemovedItems[0] == _navigationState.SelectedCategory)
            {
                obj.Handled = true;
            }
        }

        private void OnNavigationStatePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == PropertySupport.ExtractPropertyName(() => _navigationState.SelectedCategory))
            {
                // Forwards changes made on the service side, such as the home command clearing the
                // category, to bindings.
                OnPropertyChanged(() => SelectedCategory);
            }
        }
    }
}
