/*
 * Loads navigation categories from XML against the sample style and checks the tree they form. It
 * covers parent links, pane order, the style items that options and A-texts resolve to, and
 * filtered collection of displayables. It also covers report groups, whose display groups depend
 * on the selected report, and the search-results category with its replace-by-text rule. The
 * ServiceLocator collection keeps this class from running in parallel with others that set the
 * global locator.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using System.Xml.Linq;
using Microsoft.Practices.Prism.MefExtensions;
using Microsoft.Practices.ServiceLocation;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.Models;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.SharedComponents;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.SharedComponents.Navigation;
using Xunit;

namespace Pelrenor.PersonalISOGEN.ISOGENControlPanel.Tests
{
    /// <summary>The navigation model: categories, groups, panes, reports and search results.</summary>
    [Collection("ServiceLocator")]
    public class NavigationTests
    {
        /// <summary>
        /// One group's two panes are listed in reverse priority order, so sorting by priority can
        /// be told apart from document order. Frame is the default pane and names its option
        /// itself. The Title option and A-text 101 take their names from the style configuration.
        /// </summary>
        private const string Hierarchy = @"
<Categories>
  <Category Identifier='2' DisplayName='Company' Image='Category_Company'>
    <Group Identifier='8' DisplayName='Drawing frame'>
      <Pane Identifier='2' DisplayName='Text' Priority='2'>
        <Option Id='DrawingFrame.Title' />
      </Pane>
      <Pane Identifier='1' DisplayName='Frame' Priority='1' IsDefault='true'>
        <Option Id='DrawingFrame.TemplateFile' DisplayName='Frame file' />
        <AText Id='101' />
      </Pane>
    </Group>
  </Category>
</Categories>";

        private static Category LoadCategory(IStyleModel model, string xml = Hierarchy)
        {
            // Loads the first Category of the XML; the last argument is passed as null.
            return Category.LoadFromXElement(XElement.Parse(xml).Element("Category"), model, null);
        }

        [Fact]
        public void CategoryGroupsPanesAndDisplayablesLoadAgainstTheStyle()
        {
            IStyleModel model = SampleStyleFiles.Model();
            Category category = LoadCategory(model);

            Assert.Equal("Category_Company", category.ImageResourceKey);
            // The group is the category's only child, and its Parent points back to the category.
            var group = Assert.IsType<Group>(category.Children.Single());
            Assert.Same(category, group.Parent);
            // Display groups come by priority, not document order.
            Assert.Equal(new[] { "1", "2" }, group.ToDisplayGroups().Select(g => g.Identifier));

            // Panes keeps document order, so index 1 is Frame even though it is shown first.
            Pane frame = group.Panes[1];
            Assert.True(frame.IsDefault);
            var option = Assert.IsType<Option>(frame.Displayables[0]);
            // The option holds the model's own StyleProperty object, so edits made through the
            // navigation reach the style.
            Assert.Same(model.GetStyleProperty("DrawingFrame.TemplateFile"), option.DisplayableItem);
            Assert.Equal("Frame file", option.DisplayName);
            Assert.Same(frame, option.Parent);
            var aText = Assert.IsType<AlternativeText>(frame.Displayables[1]);
            Assert.Same(model.GetAText(101), aText.DisplayableItem);
            // Without a DisplayName attribute the style configuration names the item.
            Assert.Equal("Drawing number label", aText.DisplayName);
            Assert.Equal("Title", group.Panes[0].Displayables[0].DisplayName);
        }

        [Fact]
        public void GetDisplayablesAddsAllOrOnlyThoseTheFilterAccepts()
        {
            Category category = LoadCategory(SampleStyleFiles.Model());
            var all = new HashSet<IDisplayable>();
            var aTexts = new HashSet<IDisplayable>();

            // GetDisplayables adds to the caller's collection in tree order: each pane in document
            // order, then the items within it.
            category.GetDisplayables(all);
            // The filter overload adds only the displayables the predicate accepts.
            category.GetDisplayables(aTexts, d => d is AlternativeText);

            Assert.Equal(new[] { "DrawingFrame.Title", "DrawingFrame.TemplateFile", "101" }, all.Select(d => d.Id));
            // An A-text's Id is its number, and its PMObject is that number under
            // AlternativeTexts.
            Assert.Equal("AlternativeTexts.101", aTexts.Single().PMObject);
        }

        [Fact]
        public void ShippedHierarchyLoadsOverTheSampleStyle()
        {
            var displayables = new List<IDisplayable>();
            // Gathers the displayables of every shipped category into one list.
            foreach (Category category in SampleStyleFiles.Hierarchy(SampleStyleFiles.Model()))
                category.GetDisplayables(displayables);

            Assert.NotEmpty(displayables);
            // Each option opens an editor that edits it: an A-text, a shown property, or the report
            // files (their own provider); a table or hidden property would get none that edits it.
            Assert.All(displayables, d => Assert.True(d is Report || d.DisplayableItem is AText || d.Id == "Supplementary.ReportFiles"
                || (d.DisplayableItem as StyleProperty)?.Descriptor.Visible == true, d.Id));
        }

        [Fact]
        public void ReportGroupShowsTheReportListThenTheSelectedReportsAttributeGroupsAndPanes()
        {
            Category category = LoadCategory(SampleStyleFiles.Model(), @"
<Categories>
  <Category Identifier='4'>
    <ReportGroup Identifier='20' DisplayName='Reports'>
      <Report Name='MaterialList' DisplayName='Material list'>
        <Attributes Context='Component' DisplayName='Component columns' />
        <Pane Identifier='1' DisplayName='Output'><Option Id='Supplementary.ReportFiles' /></Pane>
      </Report>
      <Report Name='NeutralReportFile' />
    </ReportGroup>
  </Category>
</Categories>");
            var group = Assert.IsType<ReportGroup>(category.Children.Single());
            Report material = group.Reports[0];
            // NeutralReportFile is selected first; it has no attribute groups or panes.
            var navigation = new NavigationState { SelectedReport = group.Reports[1] };
            // The report group finds the navigation state through the ServiceLocator. A MEF
            // container exporting that state becomes the locator here, and finally resets it.
            var container = new CompositionContainer();
            var batch = new CompositionBatch();
            batch.AddExportedValue<INavigationStateService>(navigation);
            container.Compose(batch);
            ServiceLocator.SetLocatorProvider(() => new MefServiceLocatorAdapter(container));
            try
            {
                // With NeutralReportFile selected, only the report list, group -1, is shown.
                Assert.Equal(new[] { "-1" }, group.ToDisplayGroups().Select(g => g.Identifier));

                // No report of this group selected: the first one is shown.
                navigation.SelectedReport = null;
                List<IDisplayGroup> shown = group.ToDisplayGroups().ToList();

                // With no selection the first report is used. Its groups follow the list in order:
                // the Component attribute group, then pane 1.
                Assert.Equal(new[] { "-1", "Component", "1" }, shown.Select(g => g.Identifier));
                Assert.Equal(group.Reports, shown[0].Displayables);
                Assert.Same(material, shown[1].Displayables.Single());
                Assert.Equal("Reports.MaterialList", material.PMObject);
                // IsEnabled reads through to the report definition, so disabling the definition
                // disables the report.
                material.ReportDefinition.IsEnabled = false;
                Assert.False(material.IsEnabled);
                // The report files option names a table, and reaches its report through its pane.
                var option = (Option)shown[2].Displayables.Single();
                Assert.IsType<StyleCollectionNode>(option.DisplayableItem);
                Assert.Same(material, ((Pane)option.Parent).Parent);

                var all = new List<IDisplayable>();
                group.GetDisplayables(all);
                // Each report is followed by the options of its panes, in report order; attribute
                // groups add nothing.
                Assert.Equal(new IDisplayable[] { material, option, group.Reports[1] }, all);
            }
            finally
            {
                ServiceLocator.SetLocatorProvider(null);
            }
        }

        [Fact]
        public void SearchResultsAreFoundAgainAndASecondSearchWithTheSameTextReplacesTheFirst()
        {
            var option = new Option("Drawing.Controls.Units", "Units", null, null);
            var category = new SearchResultsCategory("Search Results", new StyleRoot("SampleStyle"));
            Func<List<SearchResultsPane>> results = () => new List<SearchResultsPane>
            {
                new SearchResultsPane("Drawing\\Controls", new List<SearchResults> { new SearchResults("Controls", new IDisplayable[] { option }) }, new List<Report>(), null)
            };

            Group first = category.AddSearchResults("units", results());
            Group other = category.AddSearchResults("colour", new List<SearchResultsPane>());

            // Find compares search texts ignoring case, and unknown text gives null.
            Assert.Same(first, category.Find("UNITS"));
            Assert.Null(category.Find("scale"));
            // A results group shows its panes as display groups, each parented to the group.
            var resultsPane = Assert.IsType<SearchResultsPane>(first.ToDisplayGroups().Single());
            Assert.Same(first, resultsPane.Parent);
            Assert.Same(option, resultsPane.SubGroups.Single().Displayables.Single());

            // A second search for the same text replaces the earlier group where it stood. again
            // takes first's place, and other keeps its position after it.
            Group again = category.AddSearchResults("units", results());

            Assert.Equal(new GroupBase[] { again, other }, category.Children);
            Assert.Same(again, category.Find("units"));
        }
    }
}
