/*
 * Follows a whole-style import from start to finish: the picked settings of another style are
 * exported through ExportFragmentViewModel to a scratch fragment, and the running model's style
 * then imports that fragment. Before the import, the test subscribes to the view items behind each
 * picked displayable. It then checks that the model's values, the items' change notifications, the
 * changed-property list and the style state all reflect the import.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.Models;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.SharedComponents.Navigation;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.ViewModels;
using Xunit;

namespace Pelrenor.PersonalISOGEN.ISOGENControlPanel.Tests
{
    /// <summary>Import of a style into the running model.</summary>
    public class StyleImportTests
    {
        [Fact]
        public void ImportedStyleSettingsReachTheRunningModelAndItsViews()
        {
            IStyleModel model = SampleStyleFiles.Model();
            var displayables = new List<IDisplayable>();
            // The displayables come from the shipped navigation hierarchy over the model, so they
            // are the objects the views bind to.
            foreach (Category category in SampleStyleFiles.Hierarchy(model))
                category.GetDisplayables(displayables);
            // The other style changes the units, renames the Qty column comment to Count, and
            // drops its own entry for alternative text 101; after the import, text 101 is expected
            // to read DRG No. rather than the sample's Drawing No.
            string other = SampleStyleFiles.Copy(File.ReadAllText(model.TemplatePath)
                .Replace("<Units>MM / Metric Bores", "<Units>Inch / Inch Bores")
                .Replace("<Comment>Qty</Comment>", "<Comment>Count</Comment>")
                .Replace("<AText Id=\"101\">Drawing No.</AText>", ""));
            // The three paths give one Option, one Report and one AlternativeText, and the Single
            // calls below need exactly one of each kind.
            var picked = new HashSet<IDisplayable>(displayables.Where(d =>
                d.PMObject == "Drawing.Controls.Units" || d.PMObject == "Reports.MaterialList" || d.PMObject == "AlternativeTexts.101"));
            var report = (ReportDefinition)picked.Single(d => d is Report).DisplayableItem;
            var viewEvents = new List<string>();
            ((StyleProperty)picked.Single(d => d is Option).DisplayableItem).PropertyChanged += (s, e) => viewEvents.Add(e.PropertyName);
            ((AText)picked.Single(d => d is AlternativeText).DisplayableItem).PropertyChanged += (s, e) => viewEvents.Add(e.PropertyName);
            report.PropertyChanged += (s, e) => viewEvents.Add(e.PropertyName);
            int stateEvents = 0;
            model.StyleStateChanged += (s, e) => stateEvents++;

            // GlobalCommands.DoImport for a whole style: the import dialog exports the picked
            // settings of the other style to a scratch fragment, which the running style imports.
            var viewModel = new ExportFragmentViewModel(GlobalCommands.CreateTempStyleForImport(model, other), "Import", "759338.htm", false);
            viewModel.AddExportGroup("Current", picked, true);
            viewModel.Path = Path.Combine(Path.GetDirectoryName(other), "scratch.xml");
            viewModel.ExportCommand.Execute(null);
            Assert.True(viewModel.ExportSucceeded);
            // The import goes through ProjectManagerStyle, the Style under the model, but the
            // checks read the model and its view items, so the model is expected to follow imports
            // made on its style.
            Assert.True(model.ProjectManagerStyle.ImportStyleFragment(viewModel.Path, Path.Combine(Path.GetDirectoryName(other), "import.log")));

            Assert.Equal("Inch / Inch Bores", (string)((dynamic)model).Drawing.Controls.Units);
            Assert.Equal("DRG No.", model.GetAText(101).Text);
            Assert.Contains("Count", report.SortedColumns.Select(c => c["Comment"]));
            Assert.Contains("Value", viewEvents);
            Assert.Contains("Text", viewEvents);
            Assert.Contains("SortedColumns", viewEvents);
            // The column change is recorded under Reports.MaterialList.Columns, one level below
            // the picked path.
            Assert.Equal(new[] { "AlternativeTexts.101", "Drawing.Controls.Units", "Reports.MaterialList.Columns" }, model.ChangedProperties.OrderBy(p => p));
            Assert.True(model.ShouldWriteStyle);
            // Three settings changed, but the state event is raised only once.
            Assert.Equal(1, stateEvents);
        }
    }
}
