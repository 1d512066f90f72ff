/*
 * Wraps one report attribute style node for the column editor. Its comment, maximum characters and
 * start properties are exposed as named members, and every other property goes into a read-only
 * extra list. The column width is not kept on the node. It is read from and written to the
 * definition of the report currently selected in the navigation state service, which is fetched
 * through the service locator on each access. Setting the width on a non-neutral report also makes
 * this node the preview view model's selected item.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.Models;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.SharedComponents;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.SharedComponents.Navigation;
using Microsoft.Practices.ServiceLocation;

namespace Pelrenor.PersonalISOGEN.ISOGENControlPanel.ViewModels
{
    public class ReportAttributeViewModel
    {
        private readonly StyleNode _node;
        private readonly ReadOnlyCollection<StyleProperty> _extraProperties;
        /// <summary>
        /// These properties either have their own bindable members or are not shown as extra
        /// columns. Any node property not named here ends up in ExtraProperties.
        /// </summary>
        private readonly string[] _excludedExtraColumnPropertyNames = { "MaxChars", "Start", "AttributeName", "Context", "Comment", "Group" }; 

        public ReportAttributeViewModel(StyleNode node)
        {
            _node = node;
            // The list is copied once at construction, so properties added to the node later do
            // not appear. Each descriptor's name is looked up again on the node to get its
            // StyleProperty wrapper.
            _extraProperties = new ReadOnlyCollection<StyleProperty>(node.GetProperties().Cast<PropertyDescriptor>().Where(x => !_excludedExtraColumnPropertyNames.Contains(x.Name)).Select(x=>node.GetProperty( x.Name )).ToList());
        }

        public ReadOnlyCollection<StyleProperty> ExtraProperties
        {
            get { return _extraProperties; }
        }

        /// <summary>
        /// Comment is optional on a node. When its descriptor is absent, the getter and display
        /// name return empty strings and the setter does nothing.
        /// </summary>
        public bool HasComment
        {
            get { return _node.GetPropertyDescriptor("Comment") != null; }
        }

        public string Comment
        {
            get {
                if (HasComment)
                    return _node["Comment"].ToString();
                return string.Empty;
            }
            set {
                if (HasComment)
                    _node["Comment"] = value;
            }
        }

        public string CommentDisplayName
        {
            get
            {
                if (HasComment)
                    return _node.GetPropertyDescriptor("Comment").DisplayName;
                return string.Empty;
            }
        }

        public int MaxCharacters
        {
            // MaxChars and Start are read without a presence check, so the node must define them
            // and hold a boxed int for the unboxing cast to succeed.
            get { return (int)_node["MaxChars"]; }
            set {_node["MaxChars"] = value;} 
        }

        public string MaxCharactersDisplayName
        {
            get { return _node.GetPropertyDescriptor("MaxChars").DisplayName; }
        } 

        public string StartDisplayName
        {
            get { return _node.GetPropertyDescriptor("Start").DisplayName; }
        }

        public int Start
        {
            get { return (int)_node["Start"]; }
        }

        public StyleNode StyleNode
        {
            get { return _node; }
        }

        public int DataWidth
        {
            get
            {
                // Ten is the fallback width when no report is selected. Otherwise the selected
                // report's definition supplies the width for this node.
                var width = 10;
                var navigationStateService = ServiceLocator.Current.GetInstance<INavigationStateService>();
                var selectedReport = navigationStateService.SelectedReport;
                if(selectedReport != null)
                    width = selectedReport.ReportDefinition.GetWidth(_node);
                return width;
            }
            set
            {
                var navigationStateService = ServiceLocator.Current.GetInstance<INavigationStateService>();
                var selectedReport = navigationStateService.SelectedReport;
                // With no selected report, the new width is discarded.
                if (selectedReport != null)
                {
                    selectedReport.ReportDefinition.SetWidth(_node, value);
                    // For non-neutral reports, the preview's selected item is moved to this node
                    // so it follows the column whose width just changed.
                    if (!selectedReport.ReportDefinition.IsNeutralReport)
                    {
                        var reportPreviewVm = ServiceLocator.Current.GetInstance<ReportPreviewViewModel>();
                        if (reportPreviewVm != null)
                            reportPreviewVm.SelectedReportItem = _node;
                    }
                }
            }
        }
    }
}//end of namespace
