/*
 * Three xUnit tests edit options through edit-provider view models against a style model built by
 * SampleStyleFiles, then read the stored values back from the model. The first test follows a
 * numeric option from the UnitsService display units to the stored millimetres, into the
 * container's clearable list, through a reset to its default, and then checks that a container
 * without a group is not kept alive by the model. The second test checks that an integer option
 * survives a unit round trip. The third walks the three states of a combo box text editor.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.EditProviders;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.Models;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.SharedComponents;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.SharedComponents.Navigation;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.ViewModels;
using Pelrenor.PersonalISOGEN.ProjectManagerNet.StyleHandling;
using Xunit;

namespace Pelrenor.PersonalISOGEN.ISOGENControlPanel.Tests
{
    /// <summary>Options edited through their edit providers' view models, in the shipped hierarchy's panes.</summary>
    public class EditProviderTests
    {
        [Fact]
        public void NumericEditInDisplayUnitsIsStoredTrackedListedAsClearableAndReset()
        {
            IStyleModel model = SampleStyleFiles.Model();
            // Flattens each category's children and their panes, and takes the first pane that
            // lists the text-height option, so the test uses the pane the shipped hierarchy really
            // shows.
            Pane layers = SampleStyleFiles.Hierarchy(model).SelectMany(c => c.Children).SelectMany(g => g.Panes)
                .First(p => p.Displayables.Any(d => d.Id == "Drawing.Layers.TextHeight"));
            IDisplayable textHeight = layers.Displayables.Single(d => d.Id == "Drawing.Layers.TextHeight");
            var units = new UnitsService();
            var editor = new NumericOptionEditProviderViewModel(units) { Property = (StyleProperty)textHeight.DisplayableItem };
            var container = new GroupContainerViewModel(new CurrentStyleService { Current = model }) { Group = layers };
            var containerChanges = new List<string>();
            container.PropertyChanged += (s, e) => containerChanges.Add(e.PropertyName);
            var editorChanges = new List<string>();
            editor.PropertyChanged += (s, e) => editorChanges.Add(e.PropertyName);

            // The options dialog's units reach an open editor.
            units.DisplayUnits = "in";

            // Setting DisplayUnits is the only change made before these checks, so they show that
            // a units change reaches an editor that already exists and has not been touched yet.
            Assert.Contains("Units", editorChanges);
            Assert.Empty(container.ClearableOptions);
            Assert.Equal("in", editor.Units);
            // The stored maximum of 20 mm is shown in inches as 20 / 25.4, about 0.787.
            Assert.Equal(20 / 25.4, editor.Maximum, 9);

            editor.Value = 0.5;

            // The editor value is in inches, and the model stores millimetres: 0.5 × 25.4 = 12.7.
            Assert.Equal(12.7, (double)model.GetStyleProperty("Drawing.Layers.TextHeight").Value, 9);
            Assert.Contains("Drawing.Layers.TextHeight", model.ChangedProperties);
            Assert.Contains("ClearableOptions", containerChanges);
            // Once an option is changed, the container lists that very displayable as clearable
            // and raises ClearableOptions so a bound view refreshes.
            Assert.Same(textHeight, container.ClearableOptions.Single());

            editorChanges.Clear();
            container.ClearOptionCommand.Execute(textHeight);

            // Clearing restores the configured default of 3.0 mm, which the editor shows as 3 /
            // 25.4, about 0.118 in, raising Value as it does.
            Assert.Equal(3.0, (double)((StyleProperty)textHeight.DisplayableItem).Value);
            Assert.Equal(3 / 25.4, editor.Value.Value, 9);
            Assert.Contains("Value", editorChanges);
            Assert.Empty(container.ClearableOptions);

            // A container given no group yet lets the style's changes pass, and once dropped the
            // style does not keep it.
            WeakReference dropped = NewContainer(model);
            editor.Value = 0.25;
            // The edit still reaches the model (0.25 × 25.4 = 6.35) while the model has an extra,
            // unused container subscribed to it.
            Assert.Equal(6.35, (double)model.GetStyleProperty("Drawing.Layers.TextHeight").Value, 9);
            // Collecting and then waiting for finalizers lets the weak reference report whether
            // anything still roots the dropped container.
            GC.Collect();
            GC.WaitForPendingFinalizers();
            Assert.False(dropped.IsAlive);
        }

        /// <summary>
        /// NoInlining builds the container in its own frame, so no local in the test method can
        /// keep it alive when the collection runs.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static WeakReference NewContainer(IStyleModel model)
        {
            return new WeakReference(new GroupContainerViewModel(new CurrentStyleService { Current = model }));
        }

        [Fact]
        public void IntegerLengthEnteredInInchesIsStoredRoundedToWholeMillimetres()
        {
            // The style file is written first, and its folder doubles as the configuration folder,
            // where StyleConfiguration.xml declares Offset as an Integer with a default of 0.
            string path = SampleStyleFiles.Copy("<Style Name='T' Version='2'><Drawing><Layers><Offset>1</Offset></Layers></Drawing></Style>");
            string config = Path.GetDirectoryName(path);
            File.WriteAllText(Path.Combine(config, "StyleConfiguration.xml"),
                "<StyleConfiguration><Property Path='Drawing.Layers.Offset' DataType='Integer' UnitsType='du' Default='0' /></StyleConfiguration>");
            IStyleModel model = StyleModelFactory.FromStyle(new Style(new ConfigConnection(config), path, "Default"), path);
            var units = new UnitsService { DisplayUnits = "in" };
            var editor = new NumericOptionEditProviderViewModel(units) { Property = model.GetStyleProperty("Drawing.Layers.Offset") };

            // 1 mm shows as 1/25.4 in, which converts back to 0.999... mm.
            editor.Value = editor.Value;

            // If the value were truncated, the round trip 1 / 25.4 × 25.4 = 0.999... would store
            // 0, so storing 1 shows the value is rounded.
            Assert.Equal(1, model.GetStyleProperty("Drawing.Layers.Offset").Value);
        }

        [Fact]
        public void ATextEditorSuppressesRestoresTheDefaultAndBringsBackTheOwnText()
        {
            IStyleModel model = SampleStyleFiles.Model();
            AText drawingNumber = model.GetAText(101);
            var editor = new ComboBoxATextEditProviderViewModel { AText = drawingNumber };
            var changed = new List<string>();
            model.StylePropertyChanged += (s, e) => changed.Add(e.PropertyName);

            // The style's state picks the entry (own text, suppressed, default) and writes nothing.
            Assert.Equal(new[] { 2, 0, 1 }, new[] { 101, 102, 103 }.Select(id => new ComboBoxATextEditProviderViewModel { AText = model.GetAText(id) }.SelectedIndex));
            Assert.Empty(changed);

            editor.SelectedIndex = 0;
            // Index 0 suppresses the text by storing an empty text while HasText stays true.
            Assert.Equal("", drawingNumber.Text);
            Assert.True(drawingNumber.HasText);

            editor.SelectedIndex = 1;
            // Index 1 drops the style's own text, so Text falls back to the default "DRG No.".
            Assert.False(drawingNumber.HasText);
            Assert.Equal("DRG No.", drawingNumber.Text);

            editor.SelectedIndex = 2;
            Assert.Equal("Drawing No.", drawingNumber.Text);
            // All three selections raise only the one property name, and the model records it once
            // as changed.
            Assert.Equal(new[] { "AlternativeTexts.101" }, changed.Distinct());
            Assert.Equal(new[] { "AlternativeTexts.101" }, model.ChangedProperties);
        }
    }
}
