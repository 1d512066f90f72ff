using System.ComponentModel.Composition;
using System.Windows.Controls;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.ViewModels;

namespace Pelrenor.PersonalISOGEN.ISOGENControlPanel.Views
{
    /// <summary>
    /// The category tiles shown in the "Content" region when nothing is selected. Exported under
    /// its full type name, which is what the code navigates to.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    internal partial class Navigation : UserControl
    {
        [ImportingConstructor]
        public Navigation(NavigationViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
        }

        /// <summary>Lets the view model veto a deselection of the current category.</summary>
        private void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var viewModel = DataContext as NavigationViewModel;
            if (viewModel != null && viewModel.CanChangeCategory.CanExecute(e))
            {
                viewModel.CanChangeCategory.Execute(e);
            }
        }
    }
}
