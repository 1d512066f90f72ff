/*
 * Checks helper types from the shared components: how a run result picks out its output files by
 * type, the natural ordering of attribute names, and the export attributes whose metadata the view
 * locators read through MEF. The last test composes only placeholder parts, so the metadata can be
 * checked without loading the real provider types.
 */
using System;
using System.Collections.Generic;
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
            var files = new List<IsogenOutputFile>
            {
                new IsogenOutputFile(@"run\P\S\Reports\mat.txt", "MATERIAL-LIST"),
                new IsogenOutputFile(messageFile, "message"),
                new IsogenOutputFile(@"run\P\S\Drawings\a.pod", "POD")
            };
            // PodFile and MessageFile pick out the "POD" and "message" entries, and any other type
            // is found through GetReportFile.
            var results = new SampleRunResults(false, files, "run", 3, "refused");

            Assert.Equal(@"run\P\S\Drawings\a.pod", results.PodFile.Path);
            Assert.Equal("licence refused", results.MessageFile.GetContent());
            // The lookup is expected to match "Material-List" to "MATERIAL-LIST" regardless of
            // case, and to return null for a type that has no file.
            Assert.Equal(@"run\P\S\Reports\mat.txt", results.GetReportFile("Material-List").Path);
            Assert.Null(results.GetReportFile("WELD-LIST"));
            File.Delete(messageFile);

            // A failed run without output files still has a (empty) message file.
            var failed = new SampleRunResults(false, null, "run", new InvalidOperationException());
            Assert.Null(failed.PodFile);
            Assert.Equal("", failed.MessageFile.GetContent());
        }

        [Fact]
        public void AttributeNamesSortWithNumbersInOrder()
        {
            var names = new List<string> { "ATTRIBUTE10", "attribute2", "ITEM-CODE", "ATTRIBUTE1" };
            // The expected order puts ATTRIBUTE10 after attribute2, so the digits compare as
            // numbers; letters compare without regard to case, and names without a number stay in
            // plain order.
            names.Sort(AttributeUtilities.CompareAttributeNames);

            Assert.Equal(new[] { "ATTRIBUTE1", "attribute2", "ATTRIBUTE10", "ITEM-CODE" }, names);
        }

        [Fact]
        public void ExportAttributesCarryTheMetadataTheViewLocatorsRead()
        {
            // A TypeCatalog over the two placeholder classes is enough for the container to read
            // their export attributes, and GetExports yields lazy exports, so the metadata is read
            // without building a part.
            var container = new CompositionContainer(new TypeCatalog(typeof(GroupProviderPart), typeof(OptionProviderPart)));

            var group = container.GetExports<IOptionGroupEditProvider, IOptionGroupEditProviderMetadata>().Single();
            Assert.Equal(7, group.Metadata.Priority);
            // The group attribute supplies no searchable text, yet the metadata is expected to
            // hold an empty collection rather than null.
            Assert.Empty(group.Metadata.SearchableText);

            var option = container.GetExports<IOptionEditProvider, IOptionEditProviderMetadata>().Single();
            // The option attribute's single constructor argument becomes a one-element
            // PropertyNames list.
            Assert.Equal(new[] { "Supplementary.ReportFiles" }, option.Metadata.PropertyNames);
        }

        // Only the exports are read (the real providers' types need WPF to load); parts are never created.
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
