using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows.Input;
using System.Xml;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.Models;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.Properties;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.SharedComponents;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.SharedComponents.Navigation;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.SharedComponents.Search;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.ViewModels;
using Pelrenor.PersonalISOGEN.MaterialDataNet;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Logging;
using Microsoft.Practices.Prism.Mvvm;
using Microsoft.Practices.ServiceLocation;
using Category = Microsoft.Practices.Prism.Logging.Category;

namespace Pelrenor.PersonalISOGEN.ISOGENControlPanel.EditProviders {
    
    
    /// <summary>
    /// A factory class that provides a means of creation for instances of NeutralFileReportAttributesGep.
    /// </summary>
    [GenericOptionGroupEditProviderExport(Int32.MaxValue - 100)]
    public class NeutralFileReportAttributesGep : IGenericOptionGroupEditProvider {
        
        public ISearchData GetSearchData(IDisplayGroup group) {
            return null;
        }
        
        public bool Supports(IDisplayGroup group) {
            // A group whose Identifier parses as an int is refused. This check and the
            // NeutralReportFile name check are the reverse of ReportAttributesGep.Supports, so for
            // any given group at most one of the two providers accepts it.
            return group.Displayables.Count == 1
                        && group.Displayables[0] is Report
                        && !int.TryParse(group.Identifier, out _)
                        && ((Report)group.Displayables[0]).ReportDefinition.IsNeutralReport;
        }
        
        public System.Windows.FrameworkElement GetViewInstance(IDisplayGroup group) {
            // View and view model are resolved separately and joined by DataContext. Group is
            // assigned before the view is returned, because the Group setter is what fills
            // Attributes.
            NeutralFileReportAttributesGepV view = ServiceLocator.Current.GetInstance<NeutralFileReportAttributesGepV>();
            NeutralFileReportAttributesGepVm viewModel = ServiceLocator.Current.GetInstance<NeutralFileReportAttributesGepVm>();
            // The Group setter casts Displayables[0] to Report. That holds only for groups this
            // provider's Supports has accepted.
            viewModel.Group = group;
            view.DataContext = viewModel;
            return view;
        }
        
        public bool Supports(IDisplayable option) {
            return false;
        }
    }
    
    /// <summary>
    /// An abstract base class for providing change capabilities to attribute view models used by report attribute edit providers.
    /// </summary>
    public abstract class ReportAttributesGepVmBase : BindableBase {
        
        private ReadOnlyCollection<ReportedAttribute> _attributes;
        
        private IDisplayGroup _group;
        
        protected Report _selectedReport;
        
        protected readonly IStyleModel _styleModel;
        
        protected const string ATTRIBUTE_NAME = "AttributeName";
        
        protected const string START = "Start";
        
        protected const string MAX_CHARS = "MaxChars";
        
        /// <summary>
        /// Gets the command invoked when adding an attribute to the report.
        /// </summary>
        public ICommand AddAttributeCommand {
            get;
            private set;
        }
        
        /// <summary>
        /// Gets the command invoked when removing an attribute to the report.
        /// </summary>
        public ICommand RemoveAttributeCommand {
            get;
            private set;
        }
        
        /// <summary>
        /// Gets the command invoked when toggling the included status of an attribute in the report.
        /// </summary>
        public ICommand ToggleAttributeCommand {
            get;
            private set;
        }
        
        /// <summary>
        /// Generates the list attributes to display for the view.
        /// </summary>
        /// <returns>An enumerable list of attributes that may be in the report.</returns>
        protected abstract IEnumerable<ReportedAttribute> GenerateAttributes();
        
        /// <summary>
        /// Adds an attribute to the report.
        /// </summary>
        /// <param name="reportedAttribute">The attribute to be added.</param>
        protected abstract void AddAttribute(ReportedAttribute reportedAttribute);
        
        /// <summary>
        /// Removes an attribute from the report.
        /// </summary>
        /// <param name="reportedAttribute">The attribute to be removed.</param>
        protected abstract void RemoveAttribute(ReportedAttribute reportedAttribute);
        
        /// <summary>
        /// Initializes a new instance of the ReportAttributesGepVmBase class.
        /// </summary>
        /// <param name="styleModel">Information on the current style being used by this application instance.</param>
        protected ReportAttributesGepVmBase(IStyleModel styleModel) {
            _styleModel = styleModel;
            AddAttributeCommand = new DelegateCommand<ReportedAttribute>(AddAttribute);
            RemoveAttributeCommand = new DelegateCommand<ReportedAttribute>(RemoveAttribute);
            ToggleAttributeCommand = new DelegateCommand<ReportedAttribute>(ToggleAttribute);
        }
        
        /// <summary>
        /// Gets the collection of ReportedAttributes to display in the view.
        /// </summary>
        public ReadOnlyCollection<ReportedAttribute> Attributes {
            get {
                return _attributes;
            }
            private set {
                _attributes = value;
                OnPropertyChanged(() => Attributes);
            }
        }
        
        /// <summary>
        /// Gets the group this view model is bound to.
        /// </summary>
        public IDisplayGroup Group {
            get {
                return _group;
            }
            set {
                _group = value;
                // Group.Displayables[0] must be a Report; Supports checks exactly this before any
                // view model is made, so a group that skipped that check throws
                // InvalidCastException here.
                _selectedReport = (Report)Group.Displayables[0];
                // The order matters: _group and _selectedReport have to be set before this line,
                // because GenerateAttributes reads both Group and _selectedReport.
                List<ReportedAttribute> attributes = new List<ReportedAttribute>(GenerateAttributes());
                // The list is sorted by DisplayName once, when Group is set; Attributes is not
                // rebuilt when columns are added or removed, only when Group is assigned again.
                attributes.Sort(CompareReportedAttributes);
                Attributes = new ReadOnlyCollection<ReportedAttribute>(attributes);
                // Group is raised after Attributes, so a listener to Group that reads Attributes
                // sees the new list.
                OnPropertyChanged(() => Group);
            }
        }
        
        /// <summary>
        /// Default sort for the feasible list of attributes.
        /// </summary>
        /// <param name="reportedAttribute1">One of two attributes under comparison.</param>
        /// <param name="reportedAttribute2">One of two attributes under comparison.</param>
        /// <returns>A negative number, zero, or a positive number if the first parameter falls before, equal to, or after the second parameter.</returns>
        private static int CompareReportedAttributes(ReportedAttribute reportedAttribute1, ReportedAttribute reportedAttribute2) {
            return AttributeUtilities.CompareAttributeNames(reportedAttribute1.DisplayName, reportedAttribute2.DisplayName);
        }
        
        /// <summary>
        /// Infer the toggle state of a specified attribute and commit the 
        /// result to the backend model.
        /// </summary>
        /// <param name="reportedAttribute">The attribute to toggle.</param>
        protected void ToggleAttribute(ReportedAttribute reportedAttribute) {
            // The choice between add and remove is made from the live report definition, not from
            // any state held in this view model, so toggling twice returns the report to where it
            // started.
            if (_selectedReport.ReportDefinition.HasColumn(reportedAttribute)) {
                RemoveAttribute(reportedAttribute);
            }
            else {
                AddAttribute(reportedAttribute);
            }
        }
    }
    
    /// <summary>
    /// A view model for editing attributes of reports containing in "NeutralReportFile"-mode.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export]
    internal class NeutralFileReportAttributesGepVm : ReportAttributesGepVmBase {
        
        private const string XPATH_CONTEXT_PROPERTIES_PREFIX = "//ALIAS-ATTRIBUTE-SET/CONTEXT-PROPERTIES/";
        
        private const string XPATH_CONTEXT_PROPERTIES_SUFFIX = "/PROPERTIES/PROPERTY";
        
        private const string XML_ATT_NAME = "Name";
        
        private const string XML_ATT_VISIBLE = "Visible";
        
        private const string XML_FALSE = "False";
        
        private const string POD_GROUP_DEFAULT = "Default";
        
        private const string POD_GROUP_SYMBOLS = "Symbols";
        
        private const string POD_GROUP_ENDPREPS = "EndPreparations";
        
        private const string POD_CONTEXT_MATERIAL = "Material";
        
        private const string POD_CONTEXT_COMPONENT = "Component";
        
        private const string CONTEXT = "Context";
        
        private const string DEFAULT_GROUP = "Default";
        
        private const string GROUP = "Group";
        
        private const string ENABLED = "Enabled";
        
        private readonly ILoggerFacade _logger;
        
        /// <summary>
        /// Initializes a new instance of the NeutralFileReportAttributesGepVm class.
        /// </summary>
        /// <param name="styleService">Exposes the current style.</param>
        [ImportingConstructor]
        public NeutralFileReportAttributesGepVm(ICurrentStyleService styleService, ILoggerFacade logger) : 
                base(styleService.Current) {
            _logger = logger;
        }
        
        /// <summary>
        /// Generates the list attributes to display for the view.
        /// </summary>
        /// <returns>An enumerable list of attributes that may be in the report.</returns>
        protected override IEnumerable<ReportedAttribute> GenerateAttributes() {
            HashSet<ReportedAttribute> attributes;
            // A non-empty identifier means the group names one POD context, so only that context's
            // attributes are listed. An empty identifier means the report's own list of attribute
            // names is used instead.
            if (Group.Identifier.Length > 0) {
                attributes = new HashSet<ReportedAttribute>(GetPODNeutralFileAttributes(POD_GROUP_DEFAULT, Group.Identifier));
            }
            else {
                attributes = new HashSet<ReportedAttribute>();
                HashSet<ReportedAttribute> podAttributes = new HashSet<ReportedAttribute>();
                foreach (ReportAttribute node in _selectedReport.Attributes) {
                    if (!string.IsNullOrEmpty(node.Context)) {
                        // These contexts are collected only so their attributes can be taken out
                        // of the report's own list further down. Nodes with a null or empty
                        // Context are skipped.
                        podAttributes.UnionWith(GetPODNeutralFileAttributes(POD_GROUP_DEFAULT, node.Context));
                    }
                }
                // The cast assumes the AttributeName member is described by a
                // StringStylePropertyDescriptor; a different descriptor type throws
                // InvalidCastException here.
                IEnumerable<ValidValue> attributeNames = ((StringStylePropertyDescriptor)_selectedReport.ReportDefinition.ReportSettingsCollectionNode.GetMemberPropertyDescriptor(ATTRIBUTE_NAME)).ValidValues;
                foreach (ValidValue attributeName in attributeNames) {
                    // These entries get an empty context. ExceptWith below can only drop them if
                    // ReportedAttribute equality does not depend on context.
                    attributes.Add(new ReportedAttribute(_styleModel, attributeName.Value, string.Empty, _selectedReport.ReportDefinition));
                }
                // Because this is a set difference, a name listed both for the report and under a
                // POD context is shown only once, and never as a plain entry.
                attributes.ExceptWith(podAttributes);
            }
            return attributes;
        }
        
        /// <summary>
        /// Tries to select the previous report item, relative to the provided location.  If the 
        /// list is empty, does nothing.  Presents only valid options.
        /// </summary>
        /// <param name="sortedList">The list in question.  Intentionally a copy so that it is independant of other logic.</param>
        /// <param name="nodeIndex">The source index provided.</param>
        private static void SelectPreviousReportItem(IList<StyleNode> sortedList, int nodeIndex) {
            // An empty list leaves the current selection alone.
            if (sortedList.Count > 0) {
                // The index is clamped to the last item. For example, an index of 5 on a 3-item
                // list selects item 2.
                nodeIndex = Math.Min(nodeIndex, sortedList.Count - 1);
                ReportPreviewViewModel previewModel = ServiceLocator.Current.GetInstance<ReportPreviewViewModel>();
                // The null check guards against the locator returning null. Locators that throw
                // instead of returning null are not covered by it.
                if (previewModel != null) {
                    previewModel.SelectedReportItem = sortedList[nodeIndex];
                }
            }
        }
        
        /// <summary>
        /// Handles the task of adding an attribute to the report.
        /// </summary>
        /// <param name="reportedAttribute">The attribute to be added.</param>
        protected override void AddAttribute(ReportedAttribute reportedAttribute) {
            IList<StyleNode> visibleAttributes = _selectedReport.ReportDefinition.ReportGroups.SelectedGroup.SortedColumns.ToList();
            // With no visible columns the new column starts at 1. Otherwise the locator picks the
            // next free start after the existing columns.
            int nodeStart = 1;
            if (visibleAttributes.Count > 0) {
                // SelectedGroup is dereferenced here before the null check further down, and again
                // unconditionally after the new node is written.
                nodeStart = _selectedReport.ReportDefinition.ReportGroups.SelectedGroup.AttributeLocator.GetNextStart(visibleAttributes);
            }
            string selectedGroup = DEFAULT_GROUP;
            if (_selectedReport.ReportDefinition.ReportGroups.SelectedGroup != null) {
                selectedGroup = _selectedReport.ReportDefinition.ReportGroups.SelectedGroup.GroupName;
            }
            // Add returns the index of the new settings node. Each field is then written by name,
            // and all of this happens before DataChanged so the group sees a complete node.
            int attributeIndex = _selectedReport.ReportDefinition.ReportSettingsCollectionNode.Add();
            _selectedReport.ReportDefinition.ReportSettingsCollectionNode[attributeIndex][ATTRIBUTE_NAME] = reportedAttribute.Id;
            _selectedReport.ReportDefinition.ReportSettingsCollectionNode[attributeIndex][START] = nodeStart;
            _selectedReport.ReportDefinition.ReportSettingsCollectionNode[attributeIndex][CONTEXT] = reportedAttribute.Context;
            _selectedReport.ReportDefinition.ReportSettingsCollectionNode[attributeIndex][ENABLED] = true;
            _selectedReport.ReportDefinition.ReportSettingsCollectionNode[attributeIndex][GROUP] = selectedGroup;
            // SortedColumns is read again only after DataChanged, so the new node is included in
            // the list.
            _selectedReport.ReportDefinition.ReportGroups.SelectedGroup.DataChanged(true, true);
            visibleAttributes = _selectedReport.ReportDefinition.ReportGroups.SelectedGroup.SortedColumns.ToList();
            // The newly added node becomes the selected report item of the preview, which shows
            // these columns.
            SelectPreviousReportItem(visibleAttributes, visibleAttributes.IndexOf(_selectedReport.ReportDefinition.ReportSettingsCollectionNode[attributeIndex]));
        }
        
        /// <summary>
        /// Need to get the corresponding ISOGEN attribute for the given ProjectManager attribute.
        /// </summary>
        /// <param name="attribute">The ProjectManager attribute to convert.</param>
        /// <returns>The ISOGEN attribute.</returns>
        private string GetIsogenAttribute(string attribute)
        {
            // If no mapping is found, the name is returned unchanged. This lets stored names that
            // are already ISOGEN names still match.
            string retVal = _styleModel.ProjectManagerStyle.AttributeMap.GetIsogenAttribute(attribute);
            if (string.IsNullOrEmpty(retVal))
                return attribute;
            return retVal;

        }

        /// <summary>
        /// Handles the task of removing an attribute from the report.
        /// </summary>
        /// <param name="reportedAttribute">The attribute to be removed.</param>
        protected override void RemoveAttribute(ReportedAttribute reportedAttribute) {
            // Stored AttributeName values are mapped to their ISOGEN name before comparing with
            // Id. Only the first match is removed, so duplicates stay. ToString throws if any node
            // lacks an AttributeName value.
            StyleNode node = _selectedReport.ReportDefinition.ReportSettingsCollectionNode.FirstOrDefault(x => GetIsogenAttribute(x[ATTRIBUTE_NAME].ToString()) == reportedAttribute.Id);
            if (node != null) {
                IList<StyleNode> originalAttributes = _selectedReport.ReportDefinition.SortedColumns.ToList();
                // The remaining columns are moved before the node is taken out, because the
                // locator is given the list that still holds it.
                _selectedReport.ReportDefinition.AttributeLocator.RelocateAfterNode(originalAttributes, node);
                // The node's place is taken while the list still holds it; after Remove it is
                // gone from the sorted columns and IndexOf would give -1.
                int originalIndex = originalAttributes.IndexOf(node);
                _selectedReport.ReportDefinition.ReportSettingsCollectionNode.Remove(node);
                originalAttributes = _selectedReport.ReportDefinition.SortedColumns.ToList();
                SelectPreviousReportItem(originalAttributes, originalIndex);
            }
        }
        
        /// <summary>
        /// Gets the POD attributes for the neutral file.
        /// </summary>
        /// <param name="context">The current context.</param>
        /// <returns>A list of enumerated neutral file attributes.</returns>
        private IEnumerable<ReportedAttribute> GetPODNeutralFileAttributes(string group, string context) {
            HashSet<ReportedAttribute> retVal = new HashSet<ReportedAttribute>();
            XmlDocument systemPODXml = new XmlDocument();
            XmlDocument systemMaterialsXml = new XmlDocument();
            // Only XmlException is caught during the two loads. Other errors, such as a missing
            // file, propagate to the caller.
            try {
                systemPODXml.Load(_styleModel.ProjectManagerStyle.ConfigConnection.SystemPODPath);
            }
            catch (XmlException ex) {
                _logger.Log(string.Format(Resources.ERROR_READING_SYSTEMPOD, ex.Message), Category.Exception, Priority.None);
                // If either file fails to load, no attributes are returned for this context. The
                // error is logged rather than thrown.
                return retVal;
            }
            try {
                systemMaterialsXml.Load(_styleModel.ProjectManagerStyle.ConfigConnection.SystemMaterialManagerPath);
            }
            catch (XmlException ex) {
                _logger.Log(string.Format(Resources.ERROR_READING_MATERIALMANAGER, ex.Message), Category.Exception, Priority.None);
                return retVal;
            }
            try {
                retVal.UnionWith(ReadPodProperties(systemPODXml, context));
            }
            catch (Exception ex) {
                // A failure while reading properties still returns whatever was gathered before
                // it.
                _logger.Log(string.Format(Resources.Error_Reading_POD_Properties, context, ex.Message), Category.Exception, Priority.None);
                return retVal;
            }
            try {
                // Attributes from both readers are merged into one set, so a name found by both
                // appears once, provided ReportedAttribute equality allows it.
                retVal.UnionWith(ReadPodAttributes(systemPODXml, systemMaterialsXml, context, group));
            }
            catch (Exception ex) {
                _logger.Log(string.Format(Resources.Error_Reading_POD_Attributes, context, group, ex.Message), Category.Exception, Priority.None);
                return retVal;
            }
            return retVal;
        }
        
        /// <summary>
        /// Reads the POD Properties for the provided context, from the provided xml document.
        /// </summary>
        /// <param name="systemPODXml">The system POD xml.</param>
        /// <param name="context">The current context.</param>
        /// <returns>An enumerable collection of attributes.</returns>
        private IEnumerable<ReportedAttribute> ReadPodProperties(XmlDocument systemPODXml, string context) {
            HashSet<ReportedAttribute> retVal = new HashSet<ReportedAttribute>();
            // The context is upper-cased and trimmed to form the element name, so a context that
            // is not a valid XML name makes SelectNodes throw. That exception is caught and logged
            // by the caller.
            XmlNodeList propertySets = systemPODXml.SelectNodes(XPATH_CONTEXT_PROPERTIES_PREFIX + context.ToUpperInvariant().Trim() + XPATH_CONTEXT_PROPERTIES_SUFFIX);
            XmlNode att;
            foreach (XmlNode attributeSetEntry in propertySets) {
                att = attributeSetEntry.Attributes.GetNamedItem(XML_ATT_VISIBLE);
                // An entry is hidden only when Visible is exactly "False". A missing Visible
                // attribute, or any other casing or value, counts as visible.
                if (att == null || att.Value != XML_FALSE) {
                    att = attributeSetEntry.Attributes.GetNamedItem(XML_ATT_NAME);
                    if (att != null) {
                        retVal.Add(new ReportedAttribute(_styleModel, att.Value, context, _selectedReport.ReportDefinition));
                    }
                }
            }
            return retVal;
        }
        
        /// <summary>
        /// Reads the POD attributes for the provided context, from the provided xml document.
        /// </summary>
        /// <param name="systemPODXml">The system POD xml.</param>
        /// <param name="context">The current context.</param>
        /// <returns>An enumerable collection of attributes.</returns>
        private IEnumerable<ReportedAttribute> ReadPodAttributes(XmlDocument systemPODXml, XmlDocument systemMaterialsXml, string context, string group) {
            HashSet<ReportedAttribute> retVal = new HashSet<ReportedAttribute>();
            MaterialData materialsConfig = new MaterialData();
            // Material and Component contexts are expanded through the component groups from the
            // material data. Any other context is looked up directly as a context list.
            if (context == POD_CONTEXT_MATERIAL || context == POD_CONTEXT_COMPONENT) {
                // Material context reads names from the material manager XML, and Component
                // context reads them from the POD XML.
                XmlDocument systems = (context == POD_CONTEXT_MATERIAL) ? systemMaterialsXml : systemPODXml;
                if (group == POD_GROUP_DEFAULT)
                {
                    foreach (ComponentGroup currComponentGroup in materialsConfig.ComponentGroups)
                    {
                        // In the Default group, the Symbols and EndPreparations groups and the
                        // fitting-washer class are skipped.
                        if (currComponentGroup.Name != POD_GROUP_SYMBOLS
                            && currComponentGroup.Name != POD_GROUP_ENDPREPS
                            && currComponentGroup.ComponentTypeClass != ComponentGroup.ComponentTypeClasses.FittingWasher)
                        {
                            foreach (ComponentType currComponentType in currComponentGroup.ComponentTypes)
                            {
                                foreach (string attributeName in ReadPODAttributeNames(systems, currComponentType.Name))
                                {
                                    retVal.Add(new ReportedAttribute(_styleModel, attributeName, context, _selectedReport.ReportDefinition));
                                }
                            }
                        }
                    }
                }
                else {
                    // The indexer lookup by name assumes the group exists. What happens if it
                    // doesn't depends on MaterialData and is not handled here.
                    ComponentGroup currComponentGroup = materialsConfig.ComponentGroups[group];
                    foreach (ComponentType currComponentType in currComponentGroup.ComponentTypes) {
                        // Only component types with bit 0x2 set in Flag are included. For example,
                        // flags of 3 and 2 pass, while 1 and 4 do not.
                        if (((int)currComponentType.Flag & 0x2) == 0x2) {
                            foreach (string attributeName in ReadPODAttributeNames(systems, currComponentType.Name)) {
                                retVal.Add(new ReportedAttribute(_styleModel, attributeName, context, _selectedReport.ReportDefinition));
                            }
                        }
                    }
                }
            }
            else {
                foreach (string attributeName in ReadPODAttributeNames(systemPODXml, context)) {
                    retVal.Add(new ReportedAttribute(_styleModel, attributeName, context, _selectedReport.ReportDefinition));
                }
            }
            return retVal;
        }
        
        /// <summary>
        /// Reads the POD attribute names for the provided context, from the provided xml document.
        /// </summary>
        /// <param name="systemXml">The system xml document.</param>
        /// <param name="podContext">The current context.</param>
        /// <returns>A list of string attribute names.</returns>
        private static IEnumerable<string> ReadPODAttributeNames(XmlDocument systemXml, string podContext) {
            List<string> retVal = new List<string>();
            // podContext is inserted into the XPath predicate without quotes. A missing list gives
            // an empty result, but text that does not form a valid XPath throws.
            XmlNode attList = systemXml.SelectSingleNode("//ALIAS-ATTRIBUTE-SET/CONTEXT-NAMES/LIST[" + podContext + "]/ATTRIBUTES");
            if (attList == null) {
                return retVal;
            }
            foreach (XmlNode att in attList.ChildNodes) {
                // A GROUP child points by name to a CONTEXT-GROUPS entry, whose ATTRIBUTE children
                // are added. ATTRIBUTE children are added directly. Any other child is ignored.
                if (att.Name == "GROUP") {
                    if (att.FirstChild != null) {
                        // The group name is trimmed and placed inside single quotes, so a name
                        // containing an apostrophe breaks the expression.
                        XmlNodeList attSet = systemXml.SelectNodes("//ALIAS-ATTRIBUTE-SET/CONTEXT-GROUPS/GROUP[@Name='" + att.FirstChild.Value.Trim() + "']/ATTRIBUTE");
                        XmlNode a = null;
                        foreach (XmlNode attributeSetEntry in attSet) {
                            a = attributeSetEntry.Attributes.GetNamedItem(XML_ATT_VISIBLE);
                            // The visibility rule is the same as in ReadPodProperties: only an
                            // exact "False" hides an entry.
                            if (a == null || a.Value != XML_FALSE) {
                                a = attributeSetEntry.Attributes.GetNamedItem(XML_ATT_NAME);
                                if (a != null) {
                                    // Names are kept in a list, so duplicates reach the caller,
                                    // which collapses them only through its set of
                                    // ReportedAttribute.
                                    retVal.Add(a.Value);
                                }
                            }
                        }
                    }
                } else if (att.Name == "ATTRIBUTE") {
                    XmlNode a = att.Attributes.GetNamedItem(XML_ATT_VISIBLE);
                    if (a == null || a.Value != XML_FALSE) {
                        a = att.Attributes.GetNamedItem(XML_ATT_NAME);
                        if (a != null) {
                            retVal.Add(a.Value);
                        }
                    }
                }
            }
            return retVal;
        }
    }
    
    /// <summary>
    /// A factory class that provides a means of creation for instances of ReportAttributesGep.
    /// </summary>
    [GenericOptionGroupEditProviderExport(Int32.MaxValue - 100)]
    public class ReportAttributesGep : IGenericOptionGroupEditProvider {
        
        public ISearchData GetSearchData(IDisplayGroup group) {
            return null;
        }
        
        public bool Supports(IDisplayGroup group) {
            // The same test as NeutralFileReportAttributesGep.Supports, except the name check is
            // negated, so a NeutralReportFile report is never handled here.
            return group.Displayables.Count == 1
                        && group.Displayables[0] is Report
                        && !int.TryParse(group.Identifier, out _)
                        && !((Report)group.Displayables[0]).ReportDefinition.IsNeutralReport;
        }
        
        public System.Windows.FrameworkElement GetViewInstance(IDisplayGroup group) {
            ReportAttributesGepV view = ServiceLocator.Current.GetInstance<ReportAttributesGepV>();
            ReportAttributesGepVm viewModel = ServiceLocator.Current.GetInstance<ReportAttributesGepVm>();
            viewModel.Group = group;
            view.DataContext = viewModel;
            return view;
        }
        
        public bool Supports(IDisplayable option) {
            return false;
        }
    }
}
