using System.Collections.Generic;
using System.IO;
using System.Linq;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.Models;
using Pelrenor.PersonalISOGEN.ProjectManagerNet.StyleHandling;
using Xunit;

namespace Pelrenor.PersonalISOGEN.ISOGENControlPanel.Tests
{
    public class StyleModelTests
    {
        private static IStyleModel Load(string xml = null)
        {
            string path = SampleStyleFiles.Copy(xml);
            return StyleModelFactory.FromStyle(new Style(path), path);
        }

        [Fact]
        public void SectionsReadDynamicallyWithTypedValues()
        {
            dynamic model = Load();

            Assert.Equal("MM / Metric Bores", (string)model.Drawing.Controls.Units);
            Assert.Equal(7, (int)model.Drawing.Layers.DefaultColour);
            Assert.True((bool)model.Drawing.Controls.NorthArrow);
            StyleCollectionNode files = model.Supplementary.DataFiles;
            Assert.Equal("REPORTING-CONFIG-FILE", files[1]["FileType"]);
        }

        [Fact]
        public void ChangedPropertyIsReportedTrackedAndSaved()
        {
            IStyleModel model = Load();
            StyleProperty units = model.GetStyleProperty("Drawing.Controls.Units");
            var styleEvents = new List<string>();
            var propertyEvents = new List<string>();
            int stateEvents = 0;
            model.StylePropertyChanged += (s, e) => styleEvents.Add(e.PropertyName);
            model.StyleStateChanged += (s, e) => stateEvents++;
            units.PropertyChanged += (s, e) => propertyEvents.Add(e.PropertyName);

            ((dynamic)model).Drawing.Controls.Units = "Inch / Inch Bores";

            Assert.Equal(new[] { "Drawing.Controls.Units" }, styleEvents);
            Assert.Equal(new[] { "Value", "ExpandedValue" }, propertyEvents);
            Assert.Equal(new[] { "Drawing.Controls.Units" }, model.ChangedProperties);
            Assert.True(model.ShouldWriteStyle);

            model.SaveTo(model.TemplatePath);

            Assert.False(model.ShouldWriteStyle);
            Assert.Empty(model.ChangedProperties);
            Assert.Equal(2, stateEvents);
            Assert.Equal("Inch / Inch Bores", Load(File.ReadAllText(model.TemplatePath)).GetStyleProperty("Drawing.Controls.Units").Value);
        }

        [Fact]
        public void CollectionChangesAreTrackedByTheCollectionPath()
        {
            IStyleModel model = Load();
            StyleCollectionNode files = model.GetStyleCollection("Supplementary.DataFiles.ISOGENFiles");
            int collectionEvents = 0;
            model.StyleCollectionChanged += (s, e) => collectionEvents++;

            int index = files.Add();
            files[index]["FilePath"] = "extra.skey";
            files.Remove(files.First());

            Assert.Equal(2, files.Count);
            Assert.Equal("SYMBOL-KEYS", files[1]["FileType"]);
            Assert.Equal(2, collectionEvents);
            Assert.Equal(new[] { "Supplementary.DataFiles" }, model.ChangedProperties);
        }

        [Fact]
        public void ATextsFallBackToTheirDefaultText()
        {
            IStyleModel model = Load();
            AText custom = model.GetAText(101);
            AText plain = model.GetAText(103);

            Assert.Equal("Drawing No.", custom.Text);
            Assert.True(model.GetAText(102).HasText);
            Assert.False(plain.HasText);
            Assert.Equal("PIPE", plain.Text);
            Assert.Null(model.GetAText(999));

            custom.RemoveText();

            Assert.False(custom.HasText);
            Assert.Equal("DRG No.", custom.Text);
            Assert.Equal(new[] { "AlternativeTexts.101" }, model.ChangedProperties);
        }

        [Fact]
        public void ModelWorksOnACopyOfTheStyle()
        {
            string path = SampleStyleFiles.Copy();
            var style = new Style(path);
            dynamic model = StyleModelFactory.FromStyle(style, path);

            model.Drawing.Controls.OutputFormat = "POD3";

            Assert.Equal("AutoCAD DXF (DXF)", (string)((dynamic)style.OpenPropertySection("Drawing.Controls")).OutputFormat);
        }

        [Fact]
        public void MigratedStyleShouldBeWrittenUntilSaved()
        {
            IStyleModel model = Load("<Style Version=\"1\"><Drawing /></Style>");

            Assert.True(model.StyleWasMigrated);
            Assert.True(model.ShouldWriteStyle);
            Assert.True(model.Export());
            Assert.False(model.StyleWasMigrated);
            Assert.False(model.ShouldWriteStyle);
        }
    }
}
