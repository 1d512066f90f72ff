using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.Models;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.SharedComponents;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.SharedComponents.Navigation;
using Pelrenor.PersonalISOGEN.ProjectManagerNet.StyleHandling;
using Xunit;

namespace Pelrenor.PersonalISOGEN.ISOGENControlPanel.Tests
{
    public class NavigationTests
    {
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

        private static IStyleModel LoadStyle()
        {
            string path = SampleStyleFiles.Copy();
            return StyleModelFactory.FromStyle(new Style(path), path);
        }

        private static Category LoadCategory(IStyleModel model, string xml = Hierarchy)
        {
            return Category.LoadFromXElement(XElement.Parse(xml).Element("Category"), model, null);
        }

        [Fact]
        public void CategoryGroupsPanesAndDisplayablesLoadAgainstTheStyle()
        {
            IStyleModel model = LoadStyle();
            Category category = LoadCategory(model);

            Assert.Equal("2", category.Identifier);
            Assert.Equal("Category_Company", category.ImageResourceKey);
            var group = Assert.IsType<Group>(category.Children.Single());
            Assert.Equal("8", group.Identifier);
            Assert.Same(category, group.Parent);
            // Display groups come by priority, not document order.
            Assert.Equal(new[] { "1", "2" }, group.ToDisplayGroups().Select(g => g.Identifier));

            Pane frame = group.Panes[1];
            Assert.True(frame.IsDefault);
            var option = Assert.IsType<Option>(frame.Displayables[0]);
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
            Category category = LoadCategory(LoadStyle());
            var all = new HashSet<IDisplayable>();
            var aTexts = new HashSet<IDisplayable>();

            category.GetDisplayables(all);
            category.GetDisplayables(aTexts, d => d is AlternativeText);

            Assert.Equal(new[] { "DrawingFrame.Title", "DrawingFrame.TemplateFile", "101" }, all.Select(d => d.Id));
            Assert.Equal("AlternativeTexts.101", aTexts.Single().PMObject);
        }

        [Fact]
        public void ReportGroupShowsTheReportListThenTheReportsAttributeGroupsAndPanes()
        {
            Category category = LoadCategory(LoadStyle(), @"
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

            List<IDisplayGroup> shown = group.ToDisplayGroups().ToList();

            Assert.Equal(new[] { "-1", "Component", "1" }, shown.Select(g => g.Identifier));
            Assert.Equal(group.Reports, shown[0].Displayables);
            Assert.Same(material, shown[1].Displayables.Single());
            Assert.Equal("Reports.MaterialList", material.PMObject);
            material.ReportDefinition.IsEnabled = false;
            Assert.False(material.IsEnabled);
            // The report files option names a table, and reaches its report through its pane.
            var option = (Option)shown[2].Displayables.Single();
            Assert.IsType<StyleCollectionNode>(option.DisplayableItem);
            Assert.Same(material, ((Pane)option.Parent).Parent);

            var all = new List<IDisplayable>();
            group.GetDisplayables(all);
            Assert.Equal(new IDisplayable[] { material, option, group.Reports[1] }, all);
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

            Assert.Same(first, category.Find("UNITS"));
            Assert.Null(category.Find("scale"));
            var resultsPane = Assert.IsType<SearchResultsPane>(first.ToDisplayGroups().Single());
            Assert.Same(first, resultsPane.Parent);
            Assert.Same(option, resultsPane.SubGroups.Single().Displayables.Single());

            Group again = category.AddSearchResults("units", results());

            Assert.Equal(new GroupBase[] { again, other }, category.Children);
            Assert.Same(again, category.Find("units"));
        }

        [Fact]
        public void ShippedHierarchyPointsAtTheSampleStyle()
        {
            var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (!File.Exists(Path.Combine(dir.FullName, "src", "NavigationHierarchy.xml")))
                dir = dir.Parent;
            IStyleModel model = LoadStyle();
            List<Category> categories = XDocument.Load(Path.Combine(dir.FullName, "src", "NavigationHierarchy.xml")).Root
                .Elements("Category").Select(e => Category.LoadFromXElement(e, model, null)).ToList();
            var displayables = new List<IDisplayable>();
            categories.ForEach(c => c.GetDisplayables(displayables));

            Assert.All(displayables, d => Assert.NotNull(d.DisplayableItem));
            Assert.Contains(categories.Single(c => c.Identifier == "2").Children, g => g.Identifier == "8");
            Assert.Contains(categories.Single(c => c.Identifier == "6").Children, g => g.Identifier == "59");
        }
    }
}
