/*
 * Checks what COMRunner's start does without a window: the Bootstrapper copies the runner's file
 * properties into FileLocatorService and makes the runner's style the current one, and RaiseSaveAs
 * hands the file name and a wrapped style to OnSaveAs subscribers. The class joins the
 * "ServiceLocator" collection with ShellTests because Run sets the global service locator.
 */
using System.ComponentModel.Composition.Hosting;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.COMRunner;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.SharedComponents;
using Microsoft.Practices.ServiceLocation;
using Xunit;
using Runner = Pelrenor.PersonalISOGEN.ISOGENControlPanel.COMRunner.COMRunner;
using Style = Pelrenor.PersonalISOGEN.ProjectManagerNet.StyleHandling.Style;

namespace Pelrenor.PersonalISOGEN.ISOGENControlPanel.Tests
{
    /// <summary>
    /// The part of COMRunner.ShowModal that needs no window: the container it composes from the
    /// runner's properties, and the OnSaveAs event.
    /// </summary>
    [Collection("ServiceLocator")]
    public class StartTests
    {
        [Fact]
        public void StartHandsTheRunnersFilesToFileLocatorServiceAndMakesItsStyleCurrent()
        {
            string path = SampleStyleFiles.Copy();
            var runner = new Runner
            {
                StyleTemplatePath = path,
                HelpFileBasePath = "/help",
                HelpFile = "Custom.chm",
                NavigationHierarchyCustomizationFile = "/custom/hierarchy.xsl",
            };

            using (var bootstrapper = new Bootstrapper(runner, new TypeCatalog(typeof(FileLocatorService), typeof(CurrentStyleService))))
            {
                // Run is given no region manager here, since only the composed container is
                // inspected.
                bootstrapper.Run(null);

                var files = bootstrapper.Container.GetExportedValue<FileLocatorService>();
                Assert.Equal("/help", files.HelpFileBasePath);
                Assert.Equal("Custom.chm", files.HelpFile);
                Assert.Equal("/custom/hierarchy.xsl", files.NavigationHierarchyCustomizationFile);
                // Not set by the runner: the default stays.
                Assert.Equal("ISOGENConfigurationPrintableGuides.htm", files.PrintGuidesFile);

                // The current style is reached through the global locator that Run set; its
                // template path is the runner's StyleTemplatePath, and its name is read from that
                // file.
                var current = ServiceLocator.Current.GetInstance<ICurrentStyleService>().Current;
                Assert.Equal(path, current.TemplatePath);
                Assert.Equal("SampleStyle", current.ProjectManagerStyle.Name);
            }

            // Cleared after the using block, so no later test resolves services from this test's
            // disposed container.
            ServiceLocator.SetLocatorProvider(null);
        }

        [Fact]
        public void SaveAsRaisesOnSaveAsWithTheFileNameAndTheStyleWrappedForTheHost()
        {
            var runner = new Runner();
            string savedName = null;
            AliasProjectManager.Style savedStyle = null;
            runner.OnSaveAs += (filename, newStyle) =>
            {
                savedName = filename;
                savedStyle = newStyle;
            };

            // RaiseSaveAs takes the project-manager Style, but the handler receives an
            // AliasProjectManager.Style, so the runner wraps the style before raising the event.
            runner.RaiseSaveAs("/styles/Copy.xml", new Style(SampleStyleFiles.Copy()));

            Assert.Equal("/styles/Copy.xml", savedName);
            Assert.NotNull(savedStyle);
        }
    }
}
