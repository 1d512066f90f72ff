using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Linq;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.SharedComponents;
using Xunit;

namespace Pelrenor.PersonalISOGEN.ISOGENControlPanel.Tests
{
    public class SharedComponentsTests
    {
        [Fact]
        public void SampleRunResultsPicksOutputFilesByType()
        {
            string messageFile = Path.GetTempFileName();
            File.WriteAllText(messageFile, "licence refused");
            try
            {
                var files = new List<IsogenOutputFile>
                {
                    new IsogenOutputFile(@"run\P\S\Reports\mat.txt", "MATERIAL-LIST"),
                    new IsogenOutputFile(messageFile, "message"),
                    new IsogenOutputFile(@"run\P\S\Drawings\a.pod", "POD")
                };
                var results = new SampleRunResults(false, files, "run", 3, "refused");

                Assert.Equal(@"run\P\S\Drawings\a.pod", results.PodFile.Path);
                Assert.Equal("licence refused", results.MessageFile.GetContent());
                Assert.Equal(@"run\P\S\Reports\mat.txt", results.GetReportFile("Material-List").Path);
                Assert.Null(results.GetReportFile("WELD-LIST"));
            }
            finally
            {
                File.Delete(messageFile);
            }
        }

        [Fact]
        public void SampleRunResultsWithoutFilesHasNoPodAndAnEmptyMessage()
        {
            var results = new SampleRunResults(false, null, "run", new InvalidOperationException());

            Assert.Null(results.PodFile);
            Assert.Equal("", results.MessageFile.GetContent());
        }

        [Fact]
        public void UnitsServiceConvertsDrawingLengthsToTheChosenUnits()
        {
            var units = new UnitsService();
            int changes = 0;
            units.DisplayFormatChanged += (s, e) => changes++;

            Assert.Equal(254.0, units.ConvertToDisplayUnits(254.0, "du"));
            Assert.Equal("mm", units.GetUnits("du"));

            units.DisplayUnits = "in";
            units.DisplayUnits = "in";

            Assert.Equal(1, changes);
            Assert.Equal(10.0, units.ConvertToDisplayUnits(254.0, "du"), 9);
            Assert.Equal(254.0, units.ConvertToInternalUnits(10.0, "du"), 9);
            Assert.Equal("in", units.GetUnits("du"));
            // Other units types are shown as stored.
            Assert.Equal(45.0, units.ConvertToDisplayUnits(45.0, "deg"));
            Assert.Equal("deg", units.GetUnits("deg"));
        }

        [Fact]
        public void AttributeNamesSortWithNumbersInOrder()
        {
            var names = new List<string> { "ATTRIBUTE10", "attribute2", "ITEM-CODE", "ATTRIBUTE1" };
            names.Sort(AttributeUtilities.CompareAttributeNames);

            Assert.Equal(new[] { "ATTRIBUTE1", "attribute2", "ATTRIBUTE10", "ITEM-CODE" }, names);
        }

        [Fact]
        public void ExportAttributesCarryTheMetadataTheImportersRead()
        {
            var container = new CompositionContainer(new TypeCatalog(typeof(GroupProviderPart), typeof(OptionProviderPart)));

            var group = container.GetExports<IOptionGroupEditProvider, IOptionGroupEditProviderMetadata>().Single();
            Assert.Equal(7, group.Metadata.Priority);
            Assert.Empty(group.Metadata.SearchableText);

            var option = container.GetExports<IOptionEditProvider, IOptionEditProviderMetadata>().Single();
            Assert.Contains("Supplementary.ReportFiles", option.Metadata.PropertyNames);
        }

        // Only the exports are read; the parts are never created.
        [GenericOptionGroupEditProviderExport(7)]
        private class GroupProviderPart
        {
        }

        [OptionEditProviderExport("Supplementary.ReportFiles")]
        private class OptionProviderPart
        {
        }
    }
}
