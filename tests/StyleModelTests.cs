/*
 * Tests the model built around a Style: dynamic section access with values converted to their
 * types, change events and tracking for one property through to a save, and tracking of collection
 * edits. Each test builds its model from a fresh copy through SampleStyleFiles.Model.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.Models;
using Xunit;

namespace Pelrenor.PersonalISOGEN.ISOGENControlPanel.Tests
{
    public class StyleModelTests
    {
        [Fact]
        public void SectionsReadDynamicallyWithTypedValues()
        {
            dynamic model = SampleStyleFiles.Model();

            Assert.Equal("MM / Metric Bores", (string)model.Drawing.Controls.Units);
            // The default that Style returns as the string "7" comes back from the model as an
            // int.
            Assert.Equal(7, (int)model.Drawing.Layers.DefaultColour);
            Assert.True((bool)model.Drawing.Controls.NorthArrow);
            // A collection read dynamically converts to StyleCollectionNode, whose items are
            // indexed by field name.
            StyleCollectionNode files = model.Supplementary.DataFiles;
            Assert.Equal("REPORTING-CONFIG-FILE", files[1]["FileType"]);
        }

        [Fact]
        public void ChangedPropertyIsReportedTrackedAndSaved()
        {
            IStyleModel model = SampleStyleFiles.Model();
            StyleProperty units = model.GetStyleProperty("Drawing.Controls.Units");
            var styleEvents = new List<string>();
            var propertyEvents = new List<string>();
            int stateEvents = 0;
            model.StylePropertyChanged += (s, e) => styleEvents.Add(e.PropertyName);
            model.StyleStateChanged += (s, e) => stateEvents++;
            units.PropertyChanged += (s, e) => propertyEvents.Add(e.PropertyName);

            ((dynamic)model).Drawing.Controls.Units = "Inch / Inch Bores";

            Assert.Equal(new[] { "Drawing.Controls.Units" }, styleEvents);
            // The property raises Value and then ExpandedValue.
            Assert.Equal(new[] { "Value", "ExpandedValue" }, propertyEvents);
            Assert.Equal(new[] { "Drawing.Controls.Units" }, model.ChangedProperties);
            Assert.True(model.ShouldWriteStyle);

            model.SaveTo(model.TemplatePath);

            Assert.False(model.ShouldWriteStyle);
            Assert.Empty(model.ChangedProperties);
            // One state event when the property first changed, and one more when the save cleared
            // the changed state.
            Assert.Equal(2, stateEvents);
            // A new model read from the saved file shows that the value reached disk.
            Assert.Equal("Inch / Inch Bores", SampleStyleFiles.Model(File.ReadAllText(model.TemplatePath)).GetStyleProperty("Drawing.Controls.Units").Value);
        }

        [Fact]
        public void CollectionChangesAreTrackedByTheCollectionPath()
        {
            IStyleModel model = SampleStyleFiles.Model();
            StyleCollectionNode files = model.GetStyleCollection("Supplementary.DataFiles.ISOGENFiles");
            int collectionEvents = 0;
            model.StyleCollectionChanged += (s, e) => collectionEvents++;

            // Add returns the new entry's index, which is used to set its FilePath.
            files[files.Add()]["FilePath"] = "extra.skey";
            files.Remove(files.First());

            Assert.Equal(2, files.Count);
            // The sample's two entries become three after the add; removing the first leaves the
            // new entry at index 1, and its FileType is expected to be SYMBOL-KEYS even though
            // only FilePath was set.
            Assert.Equal("SYMBOL-KEYS", files[1]["FileType"]);
            Assert.Equal(2, collectionEvents);
            // Both edits are tracked once, under Supplementary.DataFiles, not under the longer
            // path used to open the collection.
            Assert.Equal(new[] { "Supplementary.DataFiles" }, model.ChangedProperties);
        }
    }
}
