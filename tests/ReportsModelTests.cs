using System.Collections.Generic;
using System.Linq;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.Models;
using Xunit;

namespace Pelrenor.PersonalISOGEN.ISOGENControlPanel.Tests
{
    /// <summary>Column layout rules of a report that the reports' view models do not reach here.</summary>
    public class ReportsModelTests
    {
        private static string[] Layout(ReportDefinition report)
        {
            return report.SortedColumns.Select(c => c["AttributeName"] + "@" + c["Start"]).ToArray();
        }

        [Fact]
        public void RemovingTheFirstColumnSelectsTheNextAndAnUnknownOrLastOneSelectsNothing()
        {
            var materials = new ReportDefinition(SampleStyleFiles.Model(), "MaterialList");
            List<StyleNode> columns = materials.SortedColumns.ToList();

            // A Project Manager name counts as the ISOGEN name it maps to.
            Assert.Same(columns[1], materials.RemoveColumn("ItemCode"));
            Assert.Equal(new[] { "DESCRIPTION@1", "QUANTITY@31" }, Layout(materials));
            Assert.Null(materials.RemoveColumn("ITEM-CODE"));
            materials.RemoveColumn("DESCRIPTION");
            Assert.Null(materials.RemoveColumn("QUANTITY"));
        }

        [Fact]
        public void DraggedColumnsKeepTheirWidths()
        {
            var materials = new ReportDefinition(SampleStyleFiles.Model(), "MaterialList");

            materials.AttributeLocator.RelocateItems(materials.SortedColumns.ToList(), 2, 0);
            Assert.Equal(new[] { "QUANTITY@1", "ITEM-CODE@7", "DESCRIPTION@19" }, Layout(materials));

            // The insertion index may be the count: the column goes last.
            materials.AttributeLocator.RelocateItems(materials.SortedColumns.ToList(), 0, 3);
            Assert.Equal(new[] { "ITEM-CODE@1", "DESCRIPTION@13", "QUANTITY@43" }, Layout(materials));
        }
    }
}
