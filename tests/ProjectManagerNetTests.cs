/*
 * Exercises the Style class on copies of the sample style file: reading and writing properties and
 * collections by dotted path, defaults for absent properties, exporting a fragment from one style
 * and importing it into another, rejecting bad fragment entries, and expanding macros. Each test
 * works on its own temp copy from SampleStyleFiles.Copy, so edits and saves never reach the shared
 * example or other tests. Sections and collections come back as dynamic objects, so members
 * resolve at run time and each read is cast to string before it is compared.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Pelrenor.PersonalISOGEN.ProjectManagerNet.StyleHandling;
using Xunit;

namespace Pelrenor.PersonalISOGEN.ISOGENControlPanel.Tests
{
    /// <summary>The ProjectManagerNet replacement: the style file work the model rests on.</summary>
    public class ProjectManagerNetTests
    {
        [Fact]
        public void PropertiesAndCollectionsReadAndWriteByPathAndSurviveSaveAndReload()
        {
            string path = SampleStyleFiles.Copy();
            var style = new Style(path);
            dynamic controls = style.OpenPropertySection("Drawing.Controls");
            dynamic files = style.OpenPropertyCollection("Supplementary.DataFiles.ISOGENFiles");

            Assert.Equal("SampleStyle", style.Name);
            Assert.Equal("MM / Metric Bores", (string)controls.Units);
            // Collection items are indexed from zero, so index 1 is the second data file entry in
            // the sample.
            Assert.Equal("REPORTING-CONFIG-FILE", (string)files[1].FileType);

            controls.Units = "Inch / Inch Bores";
            files[0].FilePath = @"C:\keys.skey";
            // Saving overwrites the copy, and a new Style is then read from disk, so the
            // assertions check what was written rather than the in-memory state.
            style.SaveXml(path);
            var reloaded = new Style(path);

            Assert.Equal("Inch / Inch Bores", (string)((dynamic)reloaded.OpenPropertySection("Drawing.Controls")).Units);
            // The reload opens the collection by the shorter path "Supplementary.DataFiles" and
            // still sees the FilePath written through the longer path, so both paths are expected
            // to reach the same collection.
            Assert.Equal(@"C:\keys.skey", (string)((dynamic)reloaded.OpenPropertyCollection("Supplementary.DataFiles"))[0].FilePath);
        }

        [Fact]
        public void MissingPropertyReadsItsConfiguredDefault()
        {
            // The XML holds only an empty Drawing element, so DefaultColour has no value on disk
            // and the value read must be the configured default.
            var style = new Style(SampleStyleFiles.Copy("<Style Version=\"2\"><Drawing /></Style>"));

            Assert.Equal("7", (string)((dynamic)style.OpenPropertySection("Drawing.Layers")).DefaultColour);
        }

        [Fact]
        public void ExportedFragmentImportsIntoAnotherStyle()
        {
            var source = new Style(SampleStyleFiles.Copy());
            ((dynamic)source.OpenPropertySection("Drawing.Controls")).Units = "MM / Inch Bores";
            // Removing the first of the sample's two data files means the fragment carries a
            // one-entry collection, and the target's count of 1 shows that the import replaces the
            // collection rather than merging into it.
            source.OpenPropertyCollection("Supplementary.DataFiles").RemoveAt(0);
            string fragment = Path.Combine(Path.GetDirectoryName(source.FilePath), "fragment.xml");
            string log = Path.Combine(Path.GetDirectoryName(source.FilePath), "import.log");
            // Export takes the dotted paths to include: here a single property, one alternative
            // text by its number, and a whole collection.
            Assert.True(source.ExportStyleFragment(fragment, new List<string> { "Drawing.Controls.Units", "AlternativeTexts.101", "Supplementary.DataFiles" }));

            var target = new Style(SampleStyleFiles.Copy());
            // The target's text 101 is deleted first, so the later check can pass only if the
            // import recreated it from the fragment.
            target.RemoveAlternativeText(101);
            Assert.True(target.ImportStyleFragment(fragment, log));

            Assert.Equal("MM / Inch Bores", (string)((dynamic)target.OpenPropertySection("Drawing.Controls")).Units);
            Assert.Equal("Drawing No.", target.GetAlternativeText(101));
            Assert.Equal(1, target.OpenPropertyCollection("Supplementary.DataFiles").Count);
            Assert.Contains("Import succeeded", File.ReadAllText(log));
        }

        /// <summary>
        /// Each bad entry sits beside a valid Units change in the same Controls element, and the
        /// whole import is expected to be rejected, so the valid Units change must not be applied
        /// either.
        /// </summary>
        [Theory]
        [InlineData("<Bogus>1</Bogus>", "Unknown property Drawing.Controls.Bogus")]
        [InlineData("<Density>99</Density>", "out of range")]
        public void ImportWithABadEntryFailsLogsItAndChangesNothing(string badEntry, string logged)
        {
            var style = new Style(SampleStyleFiles.Copy());
            string fragment = Path.Combine(Path.GetDirectoryName(style.FilePath), "fragment.xml");
            string log = Path.Combine(Path.GetDirectoryName(style.FilePath), "import.log");
            // The fragment nests elements under StyleFragment in the same order as the dotted path
            // Drawing.Controls.
            File.WriteAllText(fragment, "<StyleFragment><Drawing><Controls><Units>Inch / Inch Bores</Units>" + badEntry + "</Controls></Drawing></StyleFragment>");

            Assert.False(style.ImportStyleFragment(fragment, log));

            Assert.Contains(logged, File.ReadAllText(log));
            Assert.Equal("MM / Metric Bores", (string)((dynamic)style.OpenPropertySection("Drawing.Controls")).Units);
        }

        [Fact]
        public void MacrosAreReplacedFromTheStyleAndTheEnvironment()
        {
            var style = new Style(SampleStyleFiles.Copy());
            Environment.SetEnvironmentVariable("ICP_TEST_ROOT", "root");

            // $(StyleFolder) is expected to become the style file's folder and $(StyleName) the
            // style's name, and other macros are looked up as environment variables; a macro with
            // no matching variable is left in place exactly as written.
            string expanded = style.ReplaceMacrosWithStrings("$(StyleFolder)/$(StyleName)/$(ICP_TEST_ROOT)/$(ICP_NO_SUCH_VARIABLE)");

            Assert.Equal(Path.GetDirectoryName(style.FilePath) + "/SampleStyle/root/$(ICP_NO_SUCH_VARIABLE)", expanded);
        }
    }
}
