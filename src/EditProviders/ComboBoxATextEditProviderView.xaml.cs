using System.ComponentModel.Composition;
using System.Windows.Controls;
using System.Windows.Input;

namespace Pelrenor.PersonalISOGEN.ISOGENControlPanel.EditProviders
{
    /// <summary>
    /// A-text option: suppress, default or own text. Its view model comes from MEF and is the
    /// DataContext before the provider reads it.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    internal partial class ComboBoxATextEditProviderView : UserControl
    {
        [ImportingConstructor]
        public ComboBoxATextEditProviderView(ComboBoxATextEditProviderViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
        }

        /// <summary>Typed text is saved when the focus leaves the box (not moves inside it).</summary>
        private void OnLostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (!TextCombo.IsKeyboardFocusWithin)
            {
                var viewModel = (ComboBoxATextEditProviderViewModel)DataContext;
                if (viewModel.SaveCommand.CanExecute(null))
                {
                    viewModel.SaveCommand.Execute(null);
                }
            }
        }
    }
}
