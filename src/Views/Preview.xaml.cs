using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Windows.Controls;
using System.Windows.Input;
using AliasPOD;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.ViewModels;

namespace Pelrenor.PersonalISOGEN.ISOGENControlPanel.Views
{
    /// <summary>
    /// The "Preview" region's view for option groups: the sample drawing run and its sheets.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class Preview : UserControl
    {
        private readonly PreviewViewModel _viewModel;
        private PodDocument _pod;

        [ImportingConstructor]
        public Preview(PreviewViewModel viewModel)
        {
            InitializeComponent();
            DataContext = _viewModel = viewModel;
            viewModel.PropertyChanged += OnViewModelPropertyChanged;
        }

        /// <summary>
        /// A new drawing is read with AliasPOD: its sheet count goes to the view model, and the
        /// components of the active sheet are listed.
        /// </summary>
        private void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "PodFile")
            {
                _pod = _viewModel.PodFile == null ? null : PodDocument.Load(_viewModel.PodFile);
                _viewModel.SheetCount = _pod == null ? 0 : _pod.Sheets.Count;
            }

            if (e.PropertyName == "PodFile" || e.PropertyName == "SheetNumber")
            {
                int sheet = _viewModel.SheetNumber;
                Components.ItemsSource = _pod != null && sheet > 0 && sheet <= _pod.Sheets.Count ? _pod.Sheets[sheet - 1].Components : null;
            }
        }

        private void OnComponentDoubleClick(object sender, MouseButtonEventArgs e)
        {
            _viewModel.Navigate();
        }
    }
}
