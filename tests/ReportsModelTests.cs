using System.Collections.Generic;
using System.Linq;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.Models;
using Pelrenor.PersonalISOGEN.ProjectManagerNet.StyleHandling;
using Xunit;

namespace Pelrenor.PersonalISOGEN.ISOGENControlPanel.Tests
{
    public class ReportsModelTests
    {
        private static ReportDefinition Load(string report, out IStyleModel model)
        {
            string path = SampleStyleFiles.Copy();
            model = StyleModelFactory.FromStyle(new Style(path), path);
            return new ReportDefinition(model, report);
        }

        private static string[] Layout(IEnumerable<StyleNode> columns)
        {
            return columns.Select(c => c["AttributeName"] + "@" + c["Start"]).ToArray();
        }

        [Fact]
        public void NewColumnGoesAfterTheLastColumnOfItsReportOrGroup()
        {
            IStyleModel model;
            ReportDefinition materials = Load("MaterialList", out model);

            int start = materials.AttributeLocator.GetNextStart();
            int index = materials.ReportSettingsCollectionNode.Add();
            materials.ReportSettingsCollectionNode[index]["AttributeName"] = "WEIGHT";
            materials.ReportSettingsCollectionNode[index]["Start"] = start;

            Assert.Equal(new[] { "ITEM-CODE@1", "DESCRIPTION@13", "QUANTITY@43", "WEIGHT@49" }, Layout(materials.SortedColumns));
            // A Project Manager name counts as the ISOGEN name it maps to.
            Assert.True(materials.HasColumn(new ReportedAttribute(model, "ItemCode", "", materials)));
            Assert.False(materials.HasColumn(new ReportedAttribute(model, "NOMINAL-SIZE", "", materials)));

            ReportDefinition neutral = new ReportDefinition(model, "NeutralReportFile");
            ReportColumnGroup component = neutral.ReportGroups.Groups.Single(g => g.GroupName == "Component");
            Assert.Equal(17, component.AttributeLocator.GetNextStart());
            Assert.Equal(1, neutral.ReportGroups.SelectedGroup.AttributeLocator.GetNextStart());
        }

        [Fact]
        public void RemovingAColumnClosesTheGapInItsGroupAndReturnsTheColumnToSelect()
        {
            IStyleModel model;
            ReportDefinition materials = Load("MaterialList", out model);
            List<StyleNode> columns = materials.SortedColumns.ToList();

            Assert.Same(columns[0], materials.RemoveColumn("DESCRIPTION"));
            Assert.Equal(new[] { "ITEM-CODE@1", "QUANTITY@13" }, Layout(materials.SortedColumns));
            Assert.Same(columns[2], materials.RemoveColumn("ItemCode"));
            Assert.Equal(new[] { "QUANTITY@1" }, Layout(materials.SortedColumns));
            Assert.Null(materials.RemoveColumn("QUANTITY"));
            Assert.Null(materials.RemoveColumn("QUANTITY"));

            ReportDefinition neutral = new ReportDefinition(model, "NeutralReportFile");
            neutral.RemoveColumn("ITEM-CODE");
            Assert.Equal(new[] { "PIPELINE-REFERENCE@1", "SKEY@1", "DESCRIPTION@1" }, Layout(neutral.SortedColumns));
        }

        [Fact]
        public void RelocatedColumnsKeepTheirWidths()
        {
            IStyleModel model;
            ReportDefinition materials = Load("MaterialList", out model);

            materials.AttributeLocator.RelocateItems(materials.SortedColumns.ToList(), 2, 0);
            Assert.Equal(new[] { "QUANTITY@1", "ITEM-CODE@7", "DESCRIPTION@19" }, Layout(materials.SortedColumns));

            // The insertion index may be the count: the column goes last.
            materials.AttributeLocator.RelocateItems(materials.SortedColumns.ToList(), 0, 3);
            Assert.Equal(new[] { "ITEM-CODE@1", "DESCRIPTION@13", "QUANTITY@43" }, Layout(materials.SortedColumns));

            StyleNode itemCode = materials.SortedColumns.First();
            materials.SetWidth(itemCode, 15);
            Assert.Equal(15, materials.GetWidth(itemCode));
            Assert.Equal(new[] { "ITEM-CODE@1", "DESCRIPTION@16", "QUANTITY@46" }, Layout(materials.SortedColumns));
        }

        [Fact]
        public void EnablingAndAppendingWriteTheStyle()
        {
            IStyleModel model;
            ReportDefinition cutPipe = Load("CutPipeReport", out model);
            var changes = new List<string>();
            cutPipe.PropertyChanged += (s, e) => changes.Add(e.PropertyName);

            cutPipe.IsEnabled = true;
            cutPipe.Append = true;

            Assert.Contains("IsEnabled", changes);
            Assert.True((bool)model.GetStyleProperty("Reports.CutPipeReport.Enabled").Value);
            // The style had no report file of this type: one is added for it.
            StyleNode file = model.GetStyleCollection(ReportDefinition.ReportFilesPath).Last();
            Assert.Equal("CUT-PIPE-REPORT", file["FileType"]);
            Assert.True(new ReportDefinition(model, "CutPipeReport").Append);
        }
    }
}
