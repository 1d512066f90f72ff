using System;
using System.Linq;

namespace Pelrenor.PersonalISOGEN.ISOGENControlPanel.EditProviders {
    
    
    /// <summary>
    /// A factory class that provides a means of creation for instances of NeutralFileReportAttributesGep.
    /// </summary>
    [Pelrenor.PersonalISOGEN.ISOGENControlPanel.SharedComponents.GenericOptionGroupEditProviderExportAttribute(2147483547)]
    public class NeutralFileReportAttributesGep : Pelrenor.PersonalISOGEN.ISOGENControlPanel.SharedComponents.IGenericOptionGroupEditProvider, Pelrenor.PersonalISOGEN.ISOGENControlPanel.SharedComponents.IOptionGroupEditProvider, Pelrenor.PersonalISOGEN.ISOGENControlPanel.SharedComponents.IGenericEditProvider {
        
        public Pelrenor.PersonalISOGEN.ISOGENControlPanel.SharedComponents.Search.ISearchData GetSearchData(Pelrenor.PersonalISOGEN.ISOGENControlPanel.SharedComponents.IDisplayGroup group) {
            return null;
        }
        
        public bool Supports(Pelrenor.PersonalISOGEN.ISOGENControlPanel.SharedComponents.IDisplayGroup group) {
            // The value is not used; it only fills the out argument of TryParse.
            int test = int.MinValue;
            // A group whose Identifier parses as an int is refused. This check and the
            // NeutralReportFile name check are the reverse of ReportAttributesGep.Supports, so for
            // any given group at most one of the two providers accepts it.
            bool retVal = ((group.Displayables.Count == 1) 
                        && (group.Displayables[0] is Pelrenor.PersonalISOGEN.ISOGENControlPanel.SharedComponents.Navigation.Report) 
                        && (!int.TryParse(group.Identifier, out test)) 
                        && (((Pelrenor.PersonalISOGEN.ISOGENControlPanel.SharedComponents.Navigation.Report)(group.Displayables[0])).ReportDefinition.Name.Equals("NeutralReportFile", System.StringComparison.OrdinalIgnoreCase)));
            return retVal;
        }
        
        public System.Windows.FrameworkElement GetViewInstance(Pelrenor.PersonalISOGEN.ISOGENControlPanel.SharedComponents.IDisplayGroup group) {
            // View and view model are resolved separately and joined by DataContext. Group is
            // assigned before the view is returned, because the Group setter is what fills
            // Attributes.
            Pelrenor.PersonalISOGEN.ISOGENControlPanel.EditProviders.NeutralFileReportAttributesGepV view = Microsoft.Practices.ServiceLocation.ServiceLocator.Current.GetInstance<Pelrenor.PersonalISOGEN.ISOGENControlPanel.EditProviders.NeutralFileReportAttributesGepV>();
            Pelrenor.PersonalISOGEN.ISOGENControlPanel.EditProviders.NeutralFileReportAttributesGepVm viewModel = Microsoft.Practices.ServiceLocation.ServiceLocator.Current.GetInstance<Pelrenor.PersonalISOGEN.ISOGENControlPanel.EditProviders.NeutralFileReportAttributesGepVm>();
            // The Group setter casts Displayables[0] to Report. That holds only for groups this
            // provider's Supports has accepted.
            viewModel.Group = group;
            view.DataContext = viewModel;
            return view;
        }
        
        public bool Supports(Pelrenor.PersonalISOGEN.ISOGENControlPanel.SharedComponents.Navigation.IDisplayable option) {
            return false;
        }
    }
    
    /// <summary>
    /// An abstract base class for providing change capabilities to attribute view models used by report attribute edit providers.
    /// </summary>
    public abstract class ReportAttributesGepVmBase : Microsoft.Practices.Prism.Mvvm.BindableBase {
        
        private System.Collections.ObjectModel.ReadOnlyCollection<Pelrenor.PersonalISOGEN.ISOGENControlPanel.Models.ReportedAttribute> _attributes;
        
        private Pelrenor.PersonalISOGEN.ISOGENControlPanel.SharedComponents.IDisplayGroup _group;
        
        protected Pelrenor.PersonalISOGEN.ISOGENControlPanel.SharedComponents.Navigation.Report _selectedReport;
        
        protected readonly Pelrenor.PersonalISOGEN.ISOGENControlPanel.Models.IStyleModel _styleModel;
        
        protected const string ATTRIBUTE_NAME = "AttributeName";
        
        protected const string START = "Start";
        
        protected const string MAX_CHARS = "MaxChars";
        
        /// <summary>
        /// Gets the command invoked when adding an attribute to the report.
        /// </summary>
        public System.Windows.Input.ICommand AddAttributeCommand {
            get;
            private set;
        }
        
        /// <summary>
        /// Gets the command invoked when removing an attribute to the report.
        /// </summary>
        public System.Windows.Input.ICommand RemoveAttributeCommand {
            get;
            private set;
        }
        
        /// <summary>
        /// Gets the command invoked when toggling the included status of an attribute in the report.
        /// </summary>
        public System.Windows.Input.ICommand ToggleAttributeCommand {
            get;
            private set;
        }
        
        /// <summary>
        /// Generates the list attributes to display for the view.
        /// </summary>
        /// <returns>An enumerable list of attributes that may be in the report.</returns>
        protected abstract System.Collections.Generic.IEnumerable<Pelrenor.PersonalISOGEN.ISOGENControlPanel.Models.ReportedAttribute> GenerateAttributes();
        
        /// <summary>
        /// Adds an attribute to the report.
        /// </summary>
        /// <param name="reportedAttribute">The attribute to be added.</param>
        protected abstract void AddAttribute(Pelrenor.PersonalISOGEN.ISOGENControlPanel.Models.ReportedAttribute reportedAttribute);
        
        /// <summary>
        /// Removes an attribute from the report.
        /// </summary>
        /// <param name="reportedAttribute">The attribute to be removed.</param>
        protected abstract void RemoveAttribute(Pelrenor.PersonalISOGEN.ISOGENControlPanel.Models.ReportedAttribute reportedAttribute);
        
        /// <summary>
        /// Initializes a new instance of the ReportAttributesGepVmBase class.
        /// </summary>
        /// <param name="styleModel">Information on the current style being used by this application instance.</param>
        protected ReportAttributesGepVmBase(Pelrenor.PersonalISOGEN.ISOGENControlPanel.Models.IStyleModel styleModel) {
            _styleModel = styleModel;
            AddAttributeCommand = new Microsoft.Practices.Prism.Commands.DelegateCommand<Pelrenor.PersonalISOGEN.ISOGENControlPanel.Models.ReportedAttribute>(AddAttribute);
            RemoveAttributeCommand = new Microsoft.Practices.Prism.Commands.DelegateCommand<Pelrenor.PersonalISOGEN.ISOGENControlPanel.Models.ReportedAttribute>(RemoveAttribute);
            ToggleAttributeCommand = new Microsoft.Practices.Prism.Commands.DelegateCommand<Pelrenor.PersonalISOGEN.ISOGENControlPanel.Models.ReportedAttribute>(ToggleAttribute);
        }
        
        /// <summary>
        /// Gets the collection of ReportedAttributes to display in the view.
        /// </summary>
        public System.Collections.ObjectModel.ReadOnlyCollection<Pelrenor.PersonalISOGEN.ISOGENControlPanel.Models.ReportedAttribute> Attributes {
            get {
                return _attributes;
            }
            private set {
                _attributes = value;
                this.OnPropertyChanged(() => Attributes);
            }
        }
        
        /// <summary>
        /// Gets the group this view model is bound to.
        /// </summary>
        public Pelrenor.PersonalISOGEN.ISOGENControlPanel.SharedComponents.IDisplayGroup Group {
            get {
                return _group;
            }
            set {
                _group = value;
                // Group.Displayables[0] must be a Report; Supports checks exactly this before any
                // view model is made, so a group that skipped that check throws
                // InvalidCastException here.
                _selectedReport = (Pelrenor.PersonalISOGEN.ISOGENControlPanel.SharedComponents.Navigation.Report)(Group.Displayables[0]);
                // The order matters: _group and _selectedReport have to be set before this line,
                // because GenerateAttributes reads both Group and _selectedReport.
                System.Collections.Generic.List<Pelrenor.PersonalISOGEN.ISOGENControlPanel.Models.ReportedAttribute> attributes = new System.Collections.Generic.List<Pelrenor.PersonalISOGEN.ISOGENControlPanel.Models.ReportedAttribute>(GenerateAttributes());
                // The list is sorted by DisplayName once, when Group is set; Attributes is not
                // rebuilt when columns are added or removed, only when Group is assigned again.
                attributes.Sort(CompareReportedAttributes);
                Attributes = new System.Collections.ObjectModel.ReadOnlyCollection<Pelrenor.PersonalISOGEN.ISOGENControlPanel.Models.ReportedAttribute>(attributes);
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
        private static int CompareReportedAttributes(Pelrenor.PersonalISOGEN.ISOGENControlPanel.Models.ReportedAttribute reportedAttribute1, Pelrenor.PersonalISOGEN.ISOGENControlPanel.Models.ReportedAttribute reportedAttribute2) {
            return Pelrenor.PersonalISOGEN.ISOGENControlPanel.SharedComponents.AttributeUtilities.CompareAttributeNames(reportedAttribute1.DisplayName, reportedAttribute2.DisplayName);
        }
        
        /// <summary>
        /// Infer the toggle state of a specified attribute and commit the 
        /// result to the backend model.
        /// </summary>
        /// <param name="reportedAttribute">The attribute to toggle.</param>
        protected void ToggleAttribute(Pelrenor.PersonalISOGEN.ISOGENControlPanel.Models.ReportedAttribute reportedAttribute) {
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
    [System.ComponentModel.Composition.PartCreationPolicy(System.ComponentModel.Composition.CreationPolicy.NonShared)]
    [System.ComponentModel.Composition.Export()]
    internal class NeutralFileReportAttributesGepVm : Pelrenor.PersonalISOGEN.ISOGENControlPanel.EditProviders.ReportAttributesGepVmBase {
        
        private const string XPATH_CONTEXT_PROPERTIES_1 = "//ALIAS-ATTRIBUTE-SET/CONTEXT-PROPERTIES/";
        
        private const string XPATH_CONTEXT_PROPERTIES_2 = "/PROPERTIES/PROPERTY";
        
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
        
        private readonly Microsoft.Practices.Prism.Logging.ILoggerFacade _logger;
        
        /// <summary>
        /// Initializes a new instance of the NeutralFileReportAttributesGepVm class.
        /// </summary>
        /// <param name="styleService">Exposes the current style.</param>
        [System.ComponentModel.Composition.ImportingConstructor()]
        public NeutralFileReportAttributesGepVm(Pelrenor.PersonalISOGEN.ISOGENControlPanel.SharedComponents.ICurrentStyleService styleService, Microsoft.Practices.Prism.Logging.ILoggerFacade logger) : 
                base(styleService.Current) {
            _logger = logger;
        }
        
        /// <summary>
        /// Generates the list attributes to display for the view.
        /// </summary>
        /// <returns>An enumerable list of attributes that may be in the report.</returns>
        protected override System.Collections.Generic.IEnumerable<Pelrenor.PersonalISOGEN.ISOGENControlPanel.Models.ReportedAttribute> GenerateAttributes() {
            System.Collections.Generic.HashSet<Pelrenor.PersonalISOGEN.ISOGENControlPanel.Models.ReportedAttribute> attribs;
            // A non-empty identifier means the group names one POD context, so only that context's
            // attributes are listed. An empty identifier means the report's own list of attribute
            // names is used instead.
            if (Group.Identifier.Length > 0) {
                attribs = new System.Collections.Generic.HashSet<Pelrenor.PersonalISOGEN.ISOGENControlPanel.Models.ReportedAttribute>(GetPODNeutralFileAttributes(POD_GROUP_DEFAULT, Group.Identifier));
            }
            else {
                attribs = new System.Collections.Generic.HashSet<Pelrenor.PersonalISOGEN.ISOGENControlPanel.Models.ReportedAttribute>();
                System.Collections.Generic.HashSet<Pelrenor.PersonalISOGEN.ISOGENControlPanel.Models.ReportedAttribute> PODAttribs = new System.Collections.Generic.HashSet<Pelrenor.PersonalISOGEN.ISOGENControlPanel.Models.ReportedAttribute>();
                foreach (Pelrenor.PersonalISOGEN.ISOGENControlPanel.SharedComponents.Navigation.ReportAttribute node in _selectedReport.Attributes) {
                    if (!string.IsNullOrEmpty(node.Context)) {
                        // These contexts are collected only so their attributes can be taken out
                        // of the report's own list further down. Nodes with a null or empty
                        // Context are skipped.
                        PODAttribs.UnionWith(GetPODNeutralFileAttributes(POD_GROUP_DEFAULT, node.Context));
                    }
                }
                // The cast assumes the AttributeName member is described by a
                // StringStylePropertyDescriptor; a different descriptor type throws
                // InvalidCastException here.
                System.Collections.Generic.IEnumerable<Pelrenor.PersonalISOGEN.ISOGENControlPanel.Models.ValidValue> dumpAttributes = ((Pelrenor.PersonalISOGEN.ISOGENControlPanel.Models.StringStylePropertyDescriptor)_selectedReport.ReportDefinition.ReportSettingsCollectionNode.GetMemberPropertyDescriptor(ATTRIBUTE_NAME)).ValidValues;
                foreach (Pelrenor.PersonalISOGEN.ISOGENControlPanel.Models.ValidValue items in dumpAttributes) {
                    // These entries get an empty context. ExceptWith below can only drop them if
                    // ReportedAttribute equality does not depend on context.
                    attribs.Add(new Pelrenor.PersonalISOGEN.ISOGENControlPanel.Models.ReportedAttribute(_styleModel, items.Value, string.Empty, _selectedReport.ReportDefinition));
                }
                // Because this is a set difference, a name listed both for the report and under a
                // POD context is shown only once, and never as a plain entry.
                attribs.ExceptWith(PODAttribs);
            }
            return attribs;
        }
        
        /// <summary>
        /// Tries to select the previous report item, relative to the provided location.  If the 
        /// list is empty, does nothing.  Presents only valid options.
        /// </summary>
        /// <param name="sortedList">The list in question.  Intentionally a copy so that it is independant of other logic.</param>
        /// <param name="nodeIndex">The source index provided.</param>
        private static void SelectPreviousReportItem(System.Collections.Generic.IList<Pelrenor.PersonalISOGEN.ISOGENControlPanel.Models.StyleNode> sortedList, int nodeIndex) {
            // An empty list leaves the current selection alone.
            if (sortedList.Count > 0) {
                // The index is clamped to the last item. For example, an index of 5 on a 3-item
                // list selects item 2.
                nodeIndex = Math.Min(nodeIndex, sortedList.Count - 1);
                Pelrenor.PersonalISOGEN.ISOGENControlPanel.ViewModels.ReportPreviewViewModel previewModel = Microsoft.Practices.ServiceLocation.ServiceLocator.Current.GetInstance<Pelrenor.PersonalISOGEN.ISOGENControlPanel.ViewModels.ReportPreviewViewModel>();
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
        protected override void AddAttribute(Pelrenor.PersonalISOGEN.ISOGENControlPanel.Models.ReportedAttribute reportedAttribute) {
            System.Collections.Generic.IList<Pelrenor.PersonalISOGEN.ISOGENControlPanel.Models.StyleNode> visibleAttributes = _selectedReport.ReportDefinition.ReportGroups.SelectedGroup.SortedColumns.ToList();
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
        protected override void RemoveAttribute(Pelrenor.PersonalISOGEN.ISOGENControlPanel.Models.ReportedAttribute reportedAttribute) {
            // Stored AttributeName values are mapped to their ISOGEN name before comparing with
            // Id. Only the first match is removed, so duplicates stay. ToString throws if any node
            // lacks an AttributeName value.
            Pelrenor.PersonalISOGEN.ISOGENControlPanel.Models.StyleNode node = _selectedReport.ReportDefinition.ReportSettingsCollectionNode.FirstOrDefault(x => GetIsogenAttribute(((object)x[ATTRIBUTE_NAME]).ToString ()) == reportedAttribute.Id);
            if (node != null) {
                System.Collections.Generic.IList<Pelrenor.PersonalISOGEN.ISOGENControlPanel.Models.StyleNode> originalAttributes = _selectedReport.ReportDefinition.SortedColumns.ToList();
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
        private System.Collections.Generic.IEnumerable<Pelrenor.PersonalISOGEN.ISOGENControlPanel.Models.ReportedAttribute> GetPODNeutralFileAttributes(string group, string context) {
            System.Collections.Generic.HashSet<Pelrenor.PersonalISOGEN.ISOGENControlPanel.Models.ReportedAttribute> retVal = new System.Collections.Generic.HashSet<Pelrenor.PersonalISOGEN.ISOGENControlPanel.Models.ReportedAttribute>();
            System.Xml.XmlDocument systemPODXml = new System.Xml.XmlDocument();
            System.Xml.XmlDocument systemMaterialsXml = new System.Xml.XmlDocument();
            // Only XmlException is caught during the two loads. Other errors, such as a missing
            // file, propagate to the caller.
            try {
                systemPODXml.Load(_styleModel.ProjectManagerStyle.ConfigConnection.SystemPODPath);
            }
            catch (System.Xml.XmlException ex) {
                _logger.Log(string.Format(Pelrenor.PersonalISOGEN.ISOGENControlPanel.Properties.Resources.ERROR_READING_SYSTEMPOD, ex.Message), Microsoft.Practices.Prism.Logging.Category.Exception, Microsoft.Practices.Prism.Logging.Priority.None);
                // If either file fails to load, no attributes are returned for this context. The
                // error is logged rather than thrown.
                return retVal;
            }
            try {
                systemMaterialsXml.Load(_styleModel.ProjectManagerStyle.ConfigConnection.SystemMaterialManagerPath);
            }
            catch (System.Xml.XmlException ex) {
                _logger.Log(string.Format(Pelrenor.PersonalISOGEN.ISOGENControlPanel.Properties.Resources.ERROR_READING_MATERIALMANAGER, ex.Message), Microsoft.Practices.Prism.Logging.Category.Exception, Microsoft.Practices.Prism.Logging.Priority.None);
                return retVal;
            }
            try {
                retVal.UnionWith(ReadPodProperties(systemPODXml, context));
            }
            catch (Exception ex) {
                // A failure while reading properties still returns whatever was gathered before
                // it.
                _logger.Log(string.Format(Pelrenor.PersonalISOGEN.ISOGENControlPanel.Properties.Resources.Error_Reading_POD_Properties, context, ex.Message), Microsoft.Practices.Prism.Logging.Category.Exception, Microsoft.Practices.Prism.Logging.Priority.None);
                return retVal;
            }
            try {
                // Attributes from both readers are merged into one set, so a name found by both
                // appears once, provided ReportedAttribute equality allows it.
                retVal.UnionWith(ReadPodAttributes(systemPODXml, systemMaterialsXml, context, group));
            }
            catch (Exception ex) {
                _logger.Log(string.Format(Pelrenor.PersonalISOGEN.ISOGENControlPanel.Properties.Resources.Error_Reading_POD_Attributes, context, group, ex.Message), Microsoft.Practices.Prism.Logging.Category.Exception, Microsoft.Practices.Prism.Logging.Priority.None);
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
        private System.Collections.Generic.IEnumerable<Pelrenor.PersonalISOGEN.ISOGENControlPanel.Models.ReportedAttribute> ReadPodProperties(System.Xml.XmlDocument systemPODXml, string context) {
            System.Collections.Generic.HashSet<Pelrenor.PersonalISOGEN.ISOGENControlPanel.Models.ReportedAttribute> retVal = new System.Collections.Generic.HashSet<Pelrenor.PersonalISOGEN.ISOGENControlPanel.Models.ReportedAttribute>();
            // The context is upper-cased and trimmed to form the element name, so a context that
            // is not a valid XML name makes SelectNodes throw. That exception is caught and logged
            // by the caller.
            System.Xml.XmlNodeList propertySets = systemPODXml.SelectNodes(XPATH_CONTEXT_PROPERTIES_1 + context.ToUpperInvariant().Trim() + XPATH_CONTEXT_PROPERTIES_2);
            System.Xml.XmlNode att;
            foreach (System.Xml.XmlNode attributeSetEntry in propertySets) {
                att = attributeSetEntry.Attributes.GetNamedItem(XML_ATT_VISIBLE);
                // An entry is hidden only when Visible is exactly "False". A missing Visible
                // attribute, or any other casing or value, counts as visible.
                if (((att == null) 
                            || (att.Value != XML_FALSE))) {
                    att = attributeSetEntry.Attributes.GetNamedItem(XML_ATT_NAME);
                    if ((att != null)) {
                        retVal.Add(new Pelrenor.PersonalISOGEN.ISOGENControlPanel.Models.ReportedAttribute(_styleModel, att.Value, context, _selectedReport.ReportDefinition));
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
        private System.Collections.Generic.IEnumerable<Pelrenor.PersonalISOGEN.ISOGENControlPanel.Models.ReportedAttribute> ReadPodAttributes(System.Xml.XmlDocument systemPODXml, System.Xml.XmlDocument systemMaterialsXml, string context, string group) {
            System.Collections.Generic.HashSet<Pelrenor.PersonalISOGEN.ISOGENControlPanel.Models.ReportedAttribute> retVal = new System.Collections.Generic.HashSet<Pelrenor.PersonalISOGEN.ISOGENControlPanel.Models.ReportedAttribute>();
            MaterialDataNet.MaterialData materialsConfig = new MaterialDataNet.MaterialData();
            // Material and Component contexts are expanded through the component groups from the
            // material data. Any other context is looked up directly as a context list.
            if (((context == POD_CONTEXT_MATERIAL) 
                        || (context == POD_CONTEXT_COMPONENT))) {
                // Material context reads names from the material manager XML, and Component
                // context reads them from the POD XML.
                System.Xml.XmlDocument systems = (context == POD_CONTEXT_MATERIAL) ? systemMaterialsXml : systemPODXml;
                if (group == POD_GROUP_DEFAULT)
                {
                    foreach (MaterialDataNet.ComponentGroup currComponentGroup in materialsConfig.ComponentGroups)
                    {
                        // In the Default group, the Symbols and EndPreparations groups and the
                        // fitting-washer class are skipped.
                        if (((currComponentGroup.Name != POD_GROUP_SYMBOLS) 
                            && ((currComponentGroup.Name != POD_GROUP_ENDPREPS) 
                                && (currComponentGroup.ComponentTypeClass != MaterialDataNet.ComponentGroup.ComponentTypeClasses.FittingWasher))))
                        {
                            foreach (MaterialDataNet.ComponentType currComponentType in currComponentGroup.ComponentTypes)
                            {
                                foreach (string attributeName in ReadPODAttributeNames(systems, currComponentType.Name))
                                {
                                    retVal.Add(new Pelrenor.PersonalISOGEN.ISOGENControlPanel.Models.ReportedAttribute(_styleModel, attributeName, context, _selectedReport.ReportDefinition));
                                }
                            }
                        }
                    }
                }
                else {
                    // The indexer lookup by name assumes the group exists. What happens if it
                    // doesn't depends on MaterialData and is not handled here.
                    MaterialDataNet.ComponentGroup currComponentGroup = materialsConfig.ComponentGroups[group];
                    foreach (MaterialDataNet.ComponentType currComponentType in currComponentGroup.ComponentTypes) {
                        // Only component types with bit 0x2 set in Flag are included. For example,
                        // flags of 3 and 2 pass, while 1 and 4 do not.
                        if ((((int)currComponentType.Flag & 0x2) == 0x2)) {
                            foreach (string attributeName in ReadPODAttributeNames(systems, currComponentType.Name)) {
                                retVal.Add(new Pelrenor.PersonalISOGEN.ISOGENControlPanel.Models.ReportedAttribute(_styleModel, attributeName, context, _selectedReport.ReportDefinition));
                            }
                        }
                    }
                }
            }
            else {
                foreach (string attributeName in ReadPODAttributeNames(systemPODXml, context)) {
                    retVal.Add(new Pelrenor.PersonalISOGEN.ISOGENControlPanel.Models.ReportedAttribute(_styleModel, attributeName, context, _selectedReport.ReportDefinition));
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
        private static System.Collections.Generic.IEnumerable<string> ReadPODAttributeNames(System.Xml.XmlDocument systemXml, string podContext) {
            System.Collections.Generic.List<string> retVal = new System.Collections.Generic.List<string>();
            // podContext is inserted into the XPath predicate without quotes. A missing list gives
            // an empty result, but text that does not form a valid XPath throws.
            System.Xml.XmlNode attList = systemXml.SelectSingleNode(("//ALIAS-ATTRIBUTE-SET/CONTEXT-NAMES/LIST[" 
                            + (podContext + "]/ATTRIBUTES")));
            if ((attList == null)) {
                return retVal;
            }
            foreach (System.Xml.XmlNode att in attList.ChildNodes) {
                // A GROUP child points by name to a CONTEXT-GROUPS entry, whose ATTRIBUTE children
                // are added. ATTRIBUTE children are added directly. Any other child is ignored.
                if ((att.Name == "GROUP")) {
                    if ((att.FirstChild != null)) {
                        // The group name is trimmed and placed inside single quotes, so a name
                        // containing an apostrophe breaks the expression.
                        System.Xml.XmlNodeList attSet = systemXml.SelectNodes(("//ALIAS-ATTRIBUTE-SET/CONTEXT-GROUPS/GROUP[@Name=\'" 
                                        + (att.FirstChild.Value.Trim() + "\']/ATTRIBUTE")));
                        System.Xml.XmlNode a = null;
                        foreach (System.Xml.XmlNode attributeSetEntry in attSet) {
                            a = attributeSetEntry.Attributes.GetNamedItem(XML_ATT_VISIBLE);
                            // The visibility rule is the same as in ReadPodProperties: only an
                            // exact "False" hides an entry.
                            if (((a == null) 
                                        || (a.Value != XML_FALSE))) {
                                a = attributeSetEntry.Attributes.GetNamedItem(XML_ATT_NAME);
                                if ((a != null)) {
                                    // Names are kept in a list, so duplicates reach the caller,
                                    // which collapses them only through its set of
                                    // ReportedAttribute.
                                    retVal.Add(a.Value);
                                }
                            }
                        }
                    }
                } else if ((att.Name == "ATTRIBUTE")) {
                    System.Xml.XmlNode a = att.Attributes.GetNamedItem(XML_ATT_VISIBLE);
                    if (((a == null) 
                                || (a.Value != XML_FALSE))) {
                        a = att.Attributes.GetNamedItem(XML_ATT_NAME);
                        if ((a != null)) {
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
    [Pelrenor.PersonalISOGEN.ISOGENControlPanel.SharedComponents.GenericOptionGroupEditProviderExportAttribute(2147483547)]
    public class ReportAttributesGep : Pelrenor.PersonalISOGEN.ISOGENControlPanel.SharedComponents.IGenericOptionGroupEditProvider, Pelrenor.PersonalISOGEN.ISOGENControlPanel.SharedComponents.IOptionGroupEditProvider, Pelrenor.PersonalISOGEN.ISOGENControlPanel.SharedComponents.IGenericEditProvider {
        
        public Pelrenor.PersonalISOGEN.ISOGENControlPanel.SharedComponents.Search.ISearchData GetSearchData(Pelrenor.PersonalISOGEN.ISOGENControlPanel.SharedComponents.IDisplayGroup group) {
            return null;
        }
        
        public bool Supports(Pelrenor.PersonalISOGEN.ISOGENControlPanel.SharedComponents.IDisplayGroup group) {
            int test = int.MinValue;
            // The same test as NeutralFileReportAttributesGep.Supports, except the name check is
            // negated, so a NeutralReportFile report is never handled here.
            bool retVal = ((group.Displayables.Count == 1) 
                        && (group.Displayables[0] is Pelrenor.PersonalISOGEN.ISOGENControlPanel.SharedComponents.Navigation.Report) 
                        && (!int.TryParse(group.Identifier, out test)) 
                        && !(((Pelrenor.PersonalISOGEN.ISOGENControlPanel.SharedComponents.Navigation.Report)(group.Displayables[0])).ReportDefinition.Name.Equals("NeutralReportFile", StringComparison.OrdinalIgnoreCase)));
            return retVal;
        }
        
        public System.Windows.FrameworkElement GetViewInstance(Pelrenor.PersonalISOGEN.ISOGENControlPanel.SharedComponents.IDisplayGroup group) {
            Pelrenor.PersonalISOGEN.ISOGENControlPanel.EditProviders.ReportAttributesGepV view = Microsoft.Practices.ServiceLocation.ServiceLocator.Current.GetInstance<Pelrenor.PersonalISOGEN.ISOGENControlPanel.EditProviders.ReportAttributesGepV>();
            Pelrenor.PersonalISOGEN.ISOGENControlPanel.EditProviders.ReportAttributesGepVm viewModel = Microsoft.Practices.ServiceLocation.ServiceLocator.Current.GetInstance<Pelrenor.PersonalISOGEN.ISOGENControlPanel.EditProviders.ReportAttributesGepVm>();
            viewModel.Group = group;
            view.DataContext = viewModel;
            return view;
        }
        
        public bool Supports(Pelrenor.PersonalISOGEN.ISOGENControlPanel.SharedComponents.Navigation.IDisplayable option) {
            return false;
        }
    }
}
