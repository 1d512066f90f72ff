using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Linq;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.Models;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.SharedComponents;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.SharedComponents.Search;
using Pelrenor.PersonalISOGEN.ProjectManagerNet.StyleHandling;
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

            // A failed run without output files still has a (empty) message file.
            var failed = new SampleRunResults(false, null, "run", new InvalidOperationException());
            Assert.Null(failed.PodFile);
            Assert.Equal("", failed.MessageFile.GetContent());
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
            Assert.Equal(45.0, units.ConvertToDisplayUnits(45.0, "deg"));
        }

        [Fact]
        public void AttributeNamesSortWithNumbersInOrder()
        {
            var names = new List<string> { "ATTRIBUTE10", "attribute2", "ITEM-CODE", "ATTRIBUTE1" };
            names.Sort(AttributeUtilities.CompareAttributeNames);

            Assert.Equal(new[] { "ATTRIBUTE1", "attribute2", "ATTRIBUTE10", "ITEM-CODE" }, names);
        }

        [Fact]
        public void CurrentStyleServiceAnnouncesOnlyANewStyle()
        {
            string path = SampleStyleFiles.Copy();
            IStyleModel model = StyleModelFactory.FromStyle(new Style(path), path);
            var service = new CurrentStyleService();
            var changes = new List<string>();
            service.PropertyChanged += (s, e) => changes.Add(e.PropertyName);

            service.Current = model;
            service.Current = model;

            Assert.Equal(new[] { "Current" }, changes);
        }

        [Fact]
        public void TextKeywordTakesTheTextAfterItsOwnKeyword()
        {
            var keyword = new ContainsKeyword();

            Assert.False(keyword.ParseText("o:", "12"));
            Assert.False(keyword.IsValid);
            Assert.True(keyword.ParseText(" AT: ", " drawing no "));
            Assert.Equal("drawing no", keyword.FilterText);
            Assert.Equal("at: drawing no", keyword.SearchText);
            Assert.True(keyword.IsMatch("Drawing No."));
        }

        private class ContainsKeyword : TextSearchKeyword
        {
            public ContainsKeyword() : base("A-text", "at:")
            {
            }

            public override bool IsMatch(object target)
            {
                return target.ToString().IndexOf(FilterText, StringComparison.OrdinalIgnoreCase) >= 0;
            }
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
