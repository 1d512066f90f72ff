using System.ComponentModel.Composition;
using System.Windows.Controls;
using System.Windows.Documents;

namespace Pelrenor.PersonalISOGEN.ISOGENControlPanel.EditProviders
{
    /// <summary>
    /// Text option with a rich text preview shown over the preview region while it is edited. Its
    /// view model comes from MEF and is the DataContext before the provider reads it.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    internal partial class RichTextOptionEditProviderView : UserControl
    {
        [ImportingConstructor]
        public RichTextOptionEditProviderView(RichTextOptionEditProviderViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
        }

        /// <summary>The preview shows the edited text, one paragraph per line.</summary>
        private void OnEditorTextChanged(object sender, TextChangedEventArgs e)
        {
            var document = new FlowDocument();
            foreach (string line in (Editor.Text ?? "").Replace("\r\n", "\n").Split('\n'))
            {
                document.Blocks.Add(new Paragraph(new Run(line)) { Margin = new System.Windows.Thickness(0) });
            }
            PreviewText.Document = document;
        }
    }
}
