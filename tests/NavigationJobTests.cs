using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Microsoft.Practices.Prism.MefExtensions;
using Microsoft.Practices.ServiceLocation;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.EditProviders;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.Models;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.SharedComponents;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.SharedComponents.Navigation;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.ViewModels;
using Pelrenor.PersonalISOGEN.ProjectManagerNet.StyleHandling;
using Xunit;

namespace Pelrenor.PersonalISOGEN.ISOGENControlPanel.Tests
{
    /// <summary>
    /// Navigation, option editing and search as far as they run without WPF: the shipped
    /// hierarchy against the sample style, the edit providers' view models and the group container.
    /// </summary>
    [Collection("ServiceLocator")]
    public class NavigationJobTests
    {
        private static List<Category> LoadShippedHierarchy(IStyleModel model)
        {
            var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (!File.Exists(Path.Combine(dir.FullName, "src", "NavigationHierarchy.xml")))
                dir = dir.Parent;
            return XDocument.Load(Path.Combine(dir.FullName, "src", "NavigationHierarchy.xml")).Root
                .Elements("Category").Select(e => Category.LoadFromXElement(e, model, null)).ToList();
        }

        private static IStyleModel LoadStyle()
        {
            string path = SampleStyleFiles.Copy();
            return StyleModelFactory.FromStyle(new Style(path), path);
        }

        private static Pane FindPane(List<Category> categories, string optionId)
        {
            return categories.SelectMany(c => c.Children).SelectMany(g => g.Panes)
                .First(p => p.Displayables.Any(d => d.Id == optionId));
        }

        [Fact]
        public void ReportGroupShowsTheGroupsOfTheReportTheNavigationSelected()
        {
            var group = (ReportGroup)LoadShippedHierarchy(LoadStyle()).SelectMany(c => c.Children).Single(g => g is ReportGroup);
            var navigation = new SelectedReportOnly { SelectedReport = group.Reports.Single(r => r.Id == "NeutralReportFile") };
            var container = new CompositionContainer();
            var batch = new CompositionBatch();
            batch.AddExportedValue<INavigationStateService>(navigation);
            container.Compose(batch);
            ServiceLocator.SetLocatorProvider(() => new MefServiceLocatorAdapter(container));
            try
            {
                // The report list, the selected report's attribute contexts and its output pane.
                Assert.Equal(new[] { "-1", "", "Pipeline", "Component", "Material", "1" }, group.ToDisplayGroups().Select(g => g.Identifier));

                navigation.SelectedReport = null;
                Assert.Equal("MaterialList", ((Report)group.ToDisplayGroups().ElementAt(1).Displayables.Single()).Id);
            }
            finally
            {
                ServiceLocator.SetLocatorProvider(null);
            }
        }

        [Fact]
        public void NumericEditInDisplayUnitsIsStoredTrackedListedAsClearableAndReset()
        {
            IStyleModel model = LoadStyle();
            Pane layers = FindPane(LoadShippedHierarchy(model), "Drawing.Layers.TextHeight");
            IDisplayable textHeight = layers.Displayables.Single(d => d.Id == "Drawing.Layers.TextHeight");
            var units = new UnitsService { DisplayUnits = "in" };
            var editor = new NumericOptionEditProviderViewModel(units) { Property = (StyleProperty)textHeight.DisplayableItem };
            var container = new GroupContainerViewModel(new CurrentStyleService { Current = model }) { Group = layers };
            var containerChanges = new List<string>();
            container.PropertyChanged += (s, e) => containerChanges.Add(e.PropertyName);
            var editorChanges = new List<string>();
            editor.PropertyChanged += (s, e) => editorChanges.Add(e.PropertyName);

            Assert.Empty(container.ClearableOptions);
            Assert.Equal("in", editor.Units);
            Assert.Equal(20 / 25.4, editor.Maximum, 9);

            editor.Value = 0.5;

            Assert.Equal(12.7, (double)model.GetStyleProperty("Drawing.Layers.TextHeight").Value, 9);
            Assert.Contains("Drawing.Layers.TextHeight", model.ChangedProperties);
            Assert.Contains("ClearableOptions", containerChanges);
            Assert.Same(textHeight, container.ClearableOptions.Single());

            container.ClearOptionCommand.Execute(textHeight);

            Assert.Equal(3.0, (double)((StyleProperty)textHeight.DisplayableItem).Value);
            Assert.Equal(3 / 25.4, editor.Value.Value, 9);
            Assert.Contains("Value", editorChanges);
            Assert.Empty(container.ClearableOptions);
        }

        [Fact]
        public void ATextEditorSuppressesRestoresTheDefaultAndBringsBackTheOwnText()
        {
            IStyleModel model = LoadStyle();
            AText drawingNumber = model.GetAText(101);
            var editor = new ComboBoxATextEditProviderViewModel { AText = drawingNumber };
            var changed = new List<string>();
            model.StylePropertyChanged += (s, e) => changed.Add(e.PropertyName);

            // The style's own text selects the edit entry and writes nothing.
            Assert.Equal(2, editor.SelectedIndex);
            Assert.Empty(changed);

            editor.SelectedIndex = 0;
            Assert.Equal("", drawingNumber.Text);
            Assert.True(drawingNumber.HasText);

            editor.SelectedIndex = 1;
            Assert.False(drawingNumber.HasText);
            Assert.Equal("DRG No.", drawingNumber.Text);

            editor.SelectedIndex = 2;
            Assert.Equal("Drawing No.", drawingNumber.Text);
            Assert.Equal(new[] { "AlternativeTexts.101" }, changed.Distinct());
            Assert.Contains("AlternativeTexts.101", model.ChangedProperties);
        }

        [Fact]
        public void TextTypedAfterAKeywordReachesItsEditorAndMatchesOptions()
        {
            var keyword = new IConfigureSearchKeyword();
            var notified = new List<string>();
            ((INotifyPropertyChanged)keyword).PropertyChanged += (s, e) => notified.Add(e.PropertyName);

            Assert.True(keyword.ParseText("ic:", " layers.text "));

            Assert.Equal(new[] { "FilterText" }, notified);
            Assert.True(keyword.IsMatch(new Option("Drawing.Layers.TextHeight", "Text height", null, null)));
            Assert.Equal("ic: layers.text", keyword.SearchText);
        }

        /// <summary>The navigation state as ReportGroup reads it: only the selected report.</summary>
        private class SelectedReportOnly : INavigationStateService
        {
            public event PropertyChangedEventHandler PropertyChanged { add { } remove { } }

            public Report SelectedReport { get; set; }

            public IHierarchyNode<Category> Hierarchy { get { throw new NotSupportedException(); } }
            public Category SelectedCategory { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
            public int SelectedCategoryIndex { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
            public GroupBase SelectedGroup { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
            public int SelectedGroupIndex { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }

            public bool GlobalSearch(string rawText, string filterText, IEnumerable<ISearchKeyword> keywords)
            {
                throw new NotSupportedException();
            }
        }
    }
}
