using System;
using System.ComponentModel.Composition;
using System.Linq;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.Models;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.SharedComponents;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.SharedComponents.Navigation;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.SharedComponents.Search;
using Microsoft.Practices.ServiceLocation;

namespace Pelrenor.PersonalISOGEN.ISOGENControlPanel.EditProviders
{
    /// <summary>
    /// This is a true implementation of ReportAttributesGepVmBase
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export]
    public class ReportAttributesGepVm : ReportAttributesGepVmBase
    {
        private const string Justification = "Justification";
        private const string Left = "Left";

        /// <summary>
        /// Constructor providing a style service that identifies the current style
        /// </summary>
        [ImportingConstructor]
        public ReportAttributesGepVm(ICurrentStyleService styleService)
            : base(styleService.Current)
        {
        }

        /// <summary>
        /// This method genereates the attributes for display in the GEP
        /// </summary>
        /// <returns>The created attributes</returns>
        protected override System.Collections.Generic.IEnumerable<ReportedAttribute> GenerateAttributes()
        {
            var columns = new System.Collections.Generic.List<ReportedAttribute>();

            // An empty identifier means no specific context, so only validations with no context,
            // or whose context no reported attribute uses, are offered.
            if (Group.Identifier.Length > 0)
            {
                // Get only those value lists that apply to attributes within a given context.
                var validations = _selectedReport.ReportDefinition.AttMapValidations
                    .Where(x => x.Context.Equals(Group.Identifier, StringComparison.OrdinalIgnoreCase));
                foreach (var validation in validations)
                {
                    // One column candidate is created per matching validation; duplicates in the
                    // validation list produce duplicate candidates.
                    columns.Add(new ReportedAttribute(_styleModel, validation.IsogenAttributeName, Group.Identifier,
                        _selectedReport.ReportDefinition));
                }
            }
            else
            {
                // Include all value lists that apply to attributes in all contexts.
                var validations = _selectedReport.ReportDefinition.AttMapValidations
                    .Where(x => string.IsNullOrEmpty(x.Context) ||
                                _selectedReport.Attributes.FirstOrDefault(
                                    y => y.Context.Equals(x.Context, StringComparison.OrdinalIgnoreCase)) == null);

                foreach (var validation in validations)
                {
                    columns.Add(new ReportedAttribute(_styleModel, validation.IsogenAttributeName, Group.Identifier,
                        _selectedReport.ReportDefinition));
                }
            }

            // An empty list is returned when no validation matches, leaving nothing to add.
            return columns;
        }

        /// <summary>
        /// This attempts to select the previous item so that the user's attention isn't abruptly lost after clicking the delete button.
        /// </summary>
        /// <param name="node">The node to select</param>
        private static void SelectPreviousReportItem(StyleNode node)
        {
            // The preview view model is resolved from the service locator; when it is not
            // registered, selection is left unchanged.
            var previewVm = ServiceLocator.Current.GetInstance<ViewModels.ReportPreviewViewModel>();
            if (previewVm != null)
            {
                previewVm.SelectedReportItem = node;
            }
        }

        private static void SelectPreviousReportItem(System.Collections.Generic.IList<StyleNode> sortedList, int nodeIndex)
        {
            if (sortedList.Count > 0)
            {
                // Clamps the index to the last item, so an index past the end of the sorted
                // columns selects the final column instead of throwing.
                nodeIndex = Math.Min(nodeIndex, sortedList.Count - 1);
                SelectPreviousReportItem(sortedList[nodeIndex]);
            }
        }

        /// <summary>
        /// This method adds an attribute with a new start to the report
        /// </summary>
        /// <param name="reportedAttribute">The reported attribute</param>
        protected override void AddAttribute(ReportedAttribute reportedAttribute)
        {
            // The start position is taken before the new row is added, so the locator sees only
            // the existing columns.
            var start = _selectedReport.ReportDefinition.AttributeLocator.GetNextStart();

            // Add returns the row index used below to fill in the new row's settings.
            var index = _selectedReport.ReportDefinition.ReportSettingsCollectionNode.Add();

            _selectedReport.ReportDefinition.ReportSettingsCollectionNode[index][ATTRIBUTE_NAME] = reportedAttribute.Id;
            _selectedReport.ReportDefinition.ReportSettingsCollectionNode[index][START] = start;
            // New columns always start left-justified.
            _selectedReport.ReportDefinition.ReportSettingsCollectionNode[index][Justification] = Left;

            // The index refers to the settings collection, but it is used against the sorted
            // column list, so the selected node is whichever column sorts at that position.
            SelectPreviousReportItem(_selectedReport.ReportDefinition.SortedColumns.ToList(), index);
        }

        private string GetIsogenAttribute(string attribute)
        {
            var isogenAttribute = _styleModel.ProjectManagerStyle.AttributeMap.GetIsogenAttribute(attribute);

            if (string.IsNullOrEmpty(isogenAttribute))
            {
                // Falls back to the given name when the attribute map has no entry for it.
                return attribute;
            }

            return isogenAttribute;
        }

        /// <summary>
        /// This method attempts to remove an attribute from the report definition.
        /// </summary>
        /// <param name="reportedAttribute">The attribute to remove</param>
        protected override void RemoveAttribute(ReportedAttribute reportedAttribute)
        {
            var nodeToSelect = _selectedReport.ReportDefinition.RemoveColumn(reportedAttribute.Id);
            // Nothing is selected when no column matched the id.
            if (nodeToSelect != null)
            {
                SelectPreviousReportItem(nodeToSelect);
            }
        }
    }
}
