/*
 * Chooses the template for a hierarchy item by its node type, checking Category, then Group, then
 * Pane.
 */
namespace Pelrenor.PersonalISOGEN.ISOGENControlPanel.ViewModels
{
    using System.Windows;
    using System.Windows.Controls;
    using Pelrenor.PersonalISOGEN.ISOGENControlPanel.SharedComponents.Navigation;

    class NavigationHierarchyTemplateSelector : DataTemplateSelector
    {
        public DataTemplate DefaultTemplate { get; set; }
        public DataTemplate CategoryTemplate { get; set; }
        public DataTemplate GroupTemplate { get; set; }
        public DataTemplate PaneTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // If the template for a node type is left unset, the item falls through to the later
            // checks and finally to DefaultTemplate, which may itself be null.
            if (CategoryTemplate != null && item is Category)
            {
                return CategoryTemplate;
            }

            if (GroupTemplate != null && item is Group)
            {
                return GroupTemplate;
            }

            if (PaneTemplate != null && item is Pane)
            {
                return PaneTemplate;
            }

            return DefaultTemplate;
        }
    }
}
