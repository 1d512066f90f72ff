// Stand-in for Telerik UI for WPF (namespace Telerik.Windows.Controls.RichTextBoxUI): only the namespace is needed, for a `using` in RichTextOptionEditProvider.cs.
namespace Telerik.Windows.Controls.RichTextBoxUI
{
    /// <summary>Gives the namespace a type so that it exists; the views use WPF's RichTextBox.</summary>
    internal static class NamespaceHolder
    {
    }
}
