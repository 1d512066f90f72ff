using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.SharedComponents.Navigation;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.ViewModels;

namespace Pelrenor.PersonalISOGEN.ISOGENControlPanel.Views
{
    /// <summary>
    /// The "Header" region: breadcrumb of the current category or group, and the search box.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    internal partial class Header : UserControl
    {
        [ImportingConstructor]
        public Header(HeaderViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
        }

        private HeaderViewModel ViewModel
        {
            get { return (HeaderViewModel)DataContext; }
        }

        /// <summary>A group picked in the breadcrumb menu becomes the current item.</summary>
        private void OnHierarchyItemClick(object sender, RoutedEventArgs e)
        {
            var item = ((FrameworkElement)e.OriginalSource).DataContext;
            if (item is Category || item is GroupBase)
            {
                ViewModel.Current = item;
            }
        }

        /// <summary>Clearing the current item goes back to the category tiles.</summary>
        private void OnHomeClick(object sender, RoutedEventArgs e)
        {
            ViewModel.Current = null;
        }
    }
}
