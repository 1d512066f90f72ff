/*
 * Builds the tree of categories that the control panel exports as INavigationHierarchy. The
 * constructor runs a fixed pipeline over one XDocument: load the base XML, overwrite DisplayName
 * attributes from its localized strings, pass the document through an optional XSLT customization,
 * apply the customization's own localized strings, and turn the Categories root into Category
 * objects. Each optional step reports problems through IMessageReporterService and keeps the
 * unchanged document instead of throwing, so a missing or broken customization leaves the base
 * hierarchy in place.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;
using System.Xml.Xsl;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.Models;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.SharedComponents.Navigation;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.SharedComponents;


namespace Pelrenor.PersonalISOGEN.ISOGENControlPanel
{
    [Export(typeof(INavigationHierarchy))]
    class NavigationHierarchy : INavigationHierarchy
    {
        /// <summary>
        /// Category container Node name
        /// </summary>
        private const string CATEGORIES_NODE = "Categories";

        /// <summary>
        /// Category Node name
        /// </summary>
        private const string CATEGORY_NODE = "Category";


        /// <summary>
        /// Gets the categories of the navigation hierarchy.
        /// </summary>
        public ReadOnlyCollection<Category> Root { get; private set; }

        [ImportingConstructor]
        public NavigationHierarchy(FileLocatorService fileLocator, ICurrentStyleService styleService, IMessageReporterService messageReporter)
        {
            // The base file is loaded outside any try block, so a missing or malformed base XML
            // surfaces as an exception from this constructor.
            XDocument navigationHierarchyDocument = XDocument.Load(fileLocator.NavigationHierarchyPath);
            // Base localization runs before the transform, so the stylesheet receives DisplayName
            // values that are already translated.
            ApplyLocalization(navigationHierarchyDocument, fileLocator.NavigationHierarchyLocalisedPath, messageReporter);

            // The document is replaced because a successful transform returns a new XDocument
            // rather than editing the old one.
            navigationHierarchyDocument = ApplyCustomization(navigationHierarchyDocument,
                                                             fileLocator.NavigationHierarchyCustomizationFile,
                                                             messageReporter);
            // This must follow the transform because its match expressions are evaluated against
            // the customized document; elements added by the stylesheet can only be translated
            // here.
            ApplyLocalization(navigationHierarchyDocument,
                              fileLocator.NavigationHierarchyCustomizationLocalizationFile, messageReporter);

            // styleService.Current is read once here and handed to every Category.
            LoadFromXElement(navigationHierarchyDocument.Root, styleService.Current);
            
        }

        /// <summary>
        /// Attempts to apply customization to the document.
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="customizationFile"></param>
        /// <param name="messageReporter"></param>
        /// <returns>XDocument containing the document post-customization.</returns>
        internal static XDocument ApplyCustomization(XDocument doc, String customizationFile, IMessageReporterService messageReporter)
        {
            // No customization is configured, so the base document is used as it is and nothing is
            // reported.
            if (String.IsNullOrEmpty(customizationFile))
            {
                return doc;
            }

            // A configured but absent file is reported as a SystemError, and the base document is
            // kept.
            if (!File.Exists(customizationFile))
            {
                var msg = string.Format(Properties.Resources.NavHierarchy_CustomizationNotFound, customizationFile);
                var message = new SimpleMessage(ErrorLevel.SystemError, msg);
                messageReporter.ReportMessage(message);

                return doc;
            }

            var xslTransform = new XslCompiledTransform();
            try
            {
                // The document() function and embedded script stay disabled, so the stylesheet can
                // neither read other files nor run code.
                xslTransform.Load(customizationFile, XsltSettings.Default, null);
            }
            catch (Exception err)
            {
                // Stylesheet load errors are reported with the full exception text as detail, and
                // the untransformed document is returned.
                var msg = string.Format(Properties.Resources.NavHierarchy_CustomizationLoadError, err.Message);
                var message = new SimpleMessage(ErrorLevel.SystemError, msg, err.ToString());
                messageReporter.ReportMessage(message);

                return doc;
            }

            // Output goes through an XmlWriter into a fresh XDocument, leaving the input document
            // unchanged.
            var result = new XDocument();
            System.Xml.XmlWriter writer = result.CreateWriter();
            xslTransform.Transform(doc.CreateReader(), writer);
            // Closing the writer flushes pending nodes into result; without it the returned
            // document could be incomplete.
            writer.Close();

            return result;
        }

        /// <summary>
        /// Attempts to apply localisation to the document.
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="localizationFile"></param>
        /// <param name="messageReporter"></param>
        internal static void ApplyLocalization(XDocument doc, String localizationFile, IMessageReporterService messageReporter)
        {
            // Load the localization file and apply each DisplayName to the element its path matches
            if (String.IsNullOrEmpty(localizationFile))
            {
                // Null or empty means no localized file was found, which is not treated as an
                // error.
                return;
            }

            // A missing localization file is reported only as a UserError, whereas a missing
            // customization file counts as a SystemError.
            if (!File.Exists(localizationFile))
            {
                messageReporter.ReportMessage(new SimpleMessage(ErrorLevel.UserError, string.Format(Properties.Resources.NavHierarchy_Localization_NoFile, localizationFile)));
                return;
            }

            XDocument strings = null;

            try
            {
                // Parse failures are reported with the path and exception message, and the
                // document is left untouched.
                strings = XDocument.Load(localizationFile);
            }
            catch (Exception e)
            {
                messageReporter.ReportMessage(new SimpleMessage(ErrorLevel.SystemError, string.Format(Properties.Resources.NavHierarchy_Localization_FileReadErr, localizationFile, e.Message), e.ToString()));
                return;
            }

            // Only direct Localize children of the root are read; any other elements in the
            // strings file are ignored.
            foreach (XElement localize in strings.Root.Elements("Localize"))
            {
                // Report entries that lack a match or DisplayName attribute
                var match = localize.Attribute("match");
                var displayName = localize.Attribute("DisplayName");

                if (match == null || displayName == null)
                {
                    var msg = Properties.Resources.NavHierarchy_Localization_BadEntry;
                    var message = new SimpleMessage(ErrorLevel.SystemError, msg, localize.ToString());
                    messageReporter.ReportMessage(message);
                    continue;
                }


                // match is an XPath expression over the target document. XPathSelectElement
                // returns only the first match, so an expression selecting several elements
                // translates just one.
                XElement element = doc.XPathSelectElement(match.Value);
                if (element == null)
                {
                    // An unresolved path is reported and the loop continues with the remaining
                    // entries.
                    messageReporter.ReportMessage(new SimpleMessage(ErrorLevel.UserError, Properties.Resources.NavHierarchy_Localization_NotFound, match.Value));
                }
                else
                {
                    // SetAttributeValue adds the attribute when it is absent and overwrites it
                    // otherwise.
                    element.SetAttributeValue("DisplayName", displayName.Value);
                }
            }
        }

        /// <summary>
        /// Root is assigned only when the element is named Categories; any other root element
        /// leaves Root unchanged, which is null on a new instance.
        /// </summary>
        internal void LoadFromXElement(XElement categoriesNode, IStyleModel model)
        {
            if (categoriesNode.Name == CATEGORIES_NODE)
            {
                // Only direct Category children are loaded, and each receives the style model and
                // this hierarchy.
                var categories = categoriesNode.Elements(CATEGORY_NODE)
                    .Select(childElement => Category.LoadFromXElement(childElement, model, this));

                // ToList materializes the lazy query, so each Category.LoadFromXElement runs once
                // here rather than on every enumeration of Root.
                Root = new ReadOnlyCollection<Category>(categories.ToList());
            }
        }

        #region Required implementation for INavigationHierarchy interface.

        /// <summary>
        /// Populates the given collection with the elements that match the 
        /// given predicate.  Passing a null filter returns all elements.
        /// </summary>
        /// <param name="displayables">The collection to populate.</param>
        /// <param name="filter">The conditions that elements must match. Null matches all.</param>
        public void GetDisplayables(System.Collections.Generic.ICollection<IDisplayable> displayables, Predicate<IDisplayable> filter = null)
        {
            // Each category appends its matches to the caller's collection, so results accumulate
            // in category order and the collection is never cleared first.
            foreach (var category in Root)
            {
                category.GetDisplayables(displayables, filter);
            }
        }

        #endregion
    }
}
