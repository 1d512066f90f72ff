/*
 * Exercises services and view models of the main assembly that need no WPF type: finding help and
 * localisation files, localising and transforming the navigation hierarchy XML, parsing and
 * matching search keywords, and building and writing an export fragment. xunit makes a new
 * instance for each test. The constructor creates a folder for that instance and Dispose deletes
 * it with its contents, so files made through Write never meet another test's files. Each instance
 * also has its own Reporter, so message indexes in every test start at zero.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.Models;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.SharedComponents;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.SharedComponents.Navigation;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.ViewModels;
using Xunit;

namespace Pelrenor.PersonalISOGEN.ISOGENControlPanel.Tests
{
    /// <summary>
    /// Services and view models of the main assembly that load no WPF type.
    /// </summary>
    public class MainAssemblyTests : IDisposable
    {
        /// <summary>
        /// Two top-level categories, Identifier 2 and 6. Each test parses its own copy, so renaming
        /// or dropping one never leaks into another test.
        /// </summary>
        private const string Hierarchy =
            "<Categories><Category Identifier='2' DisplayName='Company'/><Category Identifier='6' DisplayName='Welds'/></Categories>";

        /// <summary>
        /// The GUID suffix gives every test instance a separate folder, even when classes run in
        /// parallel.
        /// </summary>
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "MainAssemblyTests" + Guid.NewGuid().ToString("N"));
        private readonly Reporter _reporter = new Reporter();

        public MainAssemblyTests()
        {
            Directory.CreateDirectory(_dir);
        }

        public void Dispose()
        {
            Directory.Delete(_dir, true);
        }

        [Fact]
        public void HelpFilesAreWhereTheDefaultConfigurationLooksAndHoldTheTopicsTheCommandsOpen()
        {
            // Uses the default configuration, so a changed default path or file name fails here
            // and not only when a help command runs.
            var configuration = new FileLocatorService.Configuration();
            // Its folder beside the build output (xunit loads a shadow copy of the assembly).
            string folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Path.GetFileName(configuration.HelpFileBasePath));

            // The guides file and the compiled help file must both be copied beside the build
            // output.
            Assert.True(File.Exists(Path.Combine(folder, configuration.PrintGuidesFile)));
            // The compiled help file's directory names each page uncompressed.
            string chm = System.Text.Encoding.ASCII.GetString(File.ReadAllBytes(Path.Combine(folder, configuration.HelpFile)));
            // ITSF is the signature of a compiled HTML Help file. Reading the bytes as ASCII lets
            // the page names be found by a plain substring search.
            Assert.StartsWith("ITSF", chm);
            // Each topic a command opens must be in the file, or that command would open a missing
            // page.
            Assert.All(new[] { "/755629.htm", "/759338.htm", "/customer_support.htm", "/anti_piracy.htm" }, topic => Assert.Contains(topic, chm));
        }

        [Fact]
        public void LocalisedFileIsTheCultureThenTheLanguageThenEnglish()
        {
            // The culture belongs to the thread, so it is saved here and restored in finally.
            // Later tests on this thread then see their usual culture.
            CultureInfo previous = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-AT");
            try
            {
                // Only the customisation file's path is set. The localisation file is looked up
                // beside it, with the same base name, a culture suffix and the xml extension.
                var configuration = new FileLocatorService.Configuration { NavigationHierarchyCustomizationFile = Path.Combine(_dir, "custom.xsl") };
                var locator = new FileLocatorService(configuration);

                // Before any such file exists, the property yields null rather than a path.
                Assert.Null(locator.NavigationHierarchyCustomizationLocalizationFile);
                // Files are written from least to most specific, and the newest must be chosen
                // each time. This shows de-AT wins over de and de wins over en. For example, with
                // custom.en.xml and custom.de.xml present, the de file is returned. The property
                // is read again after each write, so the lookup is not cached.
                foreach (string name in new[] { "custom.en.xml", "custom.de.xml", "custom.de-AT.xml" })
                {
                    Assert.Equal(Write(name, "<Strings/>"), locator.NavigationHierarchyCustomizationLocalizationFile);
                }
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = previous;
            }
        }

        [Fact]
        public void LocalizationRenamesTheMatchAndReportsBadAndUnmatchedEntries()
        {
            XDocument doc = XDocument.Parse(Hierarchy);
            // Three entries: one whose match selects Identifier 2, one with no match attribute,
            // and one whose XPath selects nothing.
            string file = Write("loc.xml",
                "<Strings><Localize match=\"/Categories/Category[@Identifier='2']\" DisplayName='Firma'/>" +
                "<Localize DisplayName='no match'/><Localize match=\"//Category[@Identifier='9']\" DisplayName='Keine'/></Strings>");

            NavigationHierarchy.ApplyLocalization(doc, file, _reporter);

            // Only the matched element's DisplayName changes; the other category and the document
            // order stay as they were.
            Assert.Equal(new[] { "Firma", "Welds" }, doc.Root.Elements().Select(e => (string)e.Attribute("DisplayName")));
            Assert.Equal(2, _reporter.Messages.Count);
            // A missing match attribute is a system error. An XPath that selects nothing is a user
            // error whose Information is that XPath itself. Messages come in entry order.
            Assert.Equal(ErrorLevel.SystemError, _reporter.Messages[0].Level);
            Assert.Equal(ErrorLevel.UserError, _reporter.Messages[1].Level);
            Assert.Contains("no match", _reporter.Messages[0].Information);
            Assert.Equal("//Category[@Identifier='9']", _reporter.Messages[1].Information);

            string missing = Path.Combine(_dir, "none.xml");
            // A localisation file that doesn't exist is reported, not thrown. The report is a user
            // error whose text names the path, and the document is left unchanged.
            NavigationHierarchy.ApplyLocalization(doc, missing, _reporter);
            Assert.Equal(ErrorLevel.UserError, _reporter.Messages[2].Level);
            Assert.Contains(missing, _reporter.Messages[2].Text);
        }

        [Fact]
        public void CustomizationTransformsTheHierarchyOrReportsWhyNot()
        {
            // An identity transform that copies every node and attribute, plus an empty template
            // that drops Category 6.
            string xsl = Write("custom.xsl",
                "<xsl:stylesheet version='1.0' xmlns:xsl='http://www.w3.org/1999/XSL/Transform'>" +
                "<xsl:template match='@*|node()'><xsl:copy><xsl:apply-templates select='@*|node()'/></xsl:copy></xsl:template>" +
                "<xsl:template match=\"Category[@Identifier='6']\"/></xsl:stylesheet>");

            XDocument result = NavigationHierarchy.ApplyCustomization(XDocument.Parse(Hierarchy), xsl, _reporter);

            // Only Company remains, and a successful transform reports nothing.
            Assert.Equal(new[] { "Company" }, result.Root.Elements("Category").Select(e => (string)e.Attribute("DisplayName")));
            Assert.Empty(_reporter.Messages);

            // A missing or broken one is a system error and keeps the hierarchy.
            XDocument doc = XDocument.Parse(Hierarchy);
            string missing = Path.Combine(_dir, "none.xsl");
            // The stylesheet is never closed and holds an unknown instruction, so it cannot be
            // loaded.
            string broken = Write("broken.xsl", "<xsl:stylesheet version='1.0' xmlns:xsl='http://www.w3.org/1999/XSL/Transform'><xsl:bogus/>");

            // On failure the method returns the very document it was given, not a copy, so the
            // caller keeps working with the same object.
            Assert.Same(doc, NavigationHierarchy.ApplyCustomization(doc, missing, _reporter));
            Assert.Same(doc, NavigationHierarchy.ApplyCustomization(doc, broken, _reporter));
            Assert.All(_reporter.Messages, m => Assert.Equal(ErrorLevel.SystemError, m.Level));
            Assert.Contains(missing, _reporter.Messages[0].Text);
            // One message per failed call, and the first names the missing path.
            Assert.Equal(2, _reporter.Messages.Count);

            // It may not read other files.
            Write("other.xml", "<Category Identifier='9' DisplayName='Other'/>");
            // This stylesheet pulls in a file beside it through document(). The transform must
            // refuse that, and the refusal escapes as an exception instead of becoming a reported
            // message.
            string reads = Write("reads.xsl",
                "<xsl:stylesheet version='1.0' xmlns:xsl='http://www.w3.org/1999/XSL/Transform'>" +
                "<xsl:template match='/'><Categories><xsl:copy-of select=\"document('other.xml')\"/></Categories></xsl:template></xsl:stylesheet>");
            // ThrowsAny accepts any exception type; only the refusal itself is checked.
            Assert.ThrowsAny<Exception>(() => NavigationHierarchy.ApplyCustomization(XDocument.Parse(Hierarchy), reads, _reporter));
        }

        [Fact]
        public void OptionSwitchKeywordMatchesTheSwitchAndItsPositions()
        {
            IStyleModel model = LoadModel("<Drawing><Controls><OutputFormat>Smart DWG (DWG)</OutputFormat></Controls></Drawing>");
            // Output format is switch 2, positions 1 and 2.
            var option = new Option("Drawing.Controls.OutputFormat", "Output format", model.GetStyleProperty("Drawing.Controls.OutputFormat"), null);
            // The keyword for the o: prefix.
            var keyword = new OptionSwitchSearchKeyword();

            // ParseText returns false when the prefix belongs to another keyword, here ic:.
            Assert.False(keyword.ParseText("ic:", "2"));
            // The text reads as switch 2 with positions 2 and 5; spaces around it are trimmed.
            Assert.True(keyword.ParseText("o:", " 2p2,5 "));
            Assert.Equal(2, keyword.OptionSwitch);
            // Positions holds one flag per position, with index 0 standing for position 1. The
            // Select maps each set flag back to its 1-based number, so flags at indexes 1 and 4
            // give 2 and 5.
            Assert.Equal(new[] { 2, 5 }, keyword.Positions.Select((set, i) => set ? i + 1 : 0).Where(p => p > 0));
            // SearchText is rebuilt from the prefix and the trimmed text.
            Assert.Equal("o: 2p2,5", keyword.SearchText);
            // It matches because the option's switch 2 uses position 2, and sharing one asked-for
            // position is enough.
            Assert.True(keyword.IsMatch(option));

            keyword.ParseText("o:", "2p3");
            Assert.False(keyword.IsMatch(option));
            // With no positions given, the switch number alone decides the match.
            keyword.ParseText("o:", "2");
            Assert.True(keyword.IsMatch(option));
            keyword.ParseText("o:", "3");
            Assert.False(keyword.IsMatch(option));
        }

        [Fact]
        public void IConfigureKeywordTakesTheTextAfterItAndMatchesOptionIds()
        {
            var keyword = new IConfigureSearchKeyword();
            var notified = new List<string>();
            // Records every property the keyword reports as changed.
            keyword.PropertyChanged += (s, e) => notified.Add(e.PropertyName);

            // The at: prefix is not this keyword's, so parsing fails.
            Assert.False(keyword.ParseText("at:", "controls.out"));
            // The prefix is compared ignoring case and spaces, and the text is trimmed.
            Assert.True(keyword.ParseText(" IC: ", " controls.out "));

            // A successful parse raises exactly one notification, for FilterText. The failed parse
            // before it raised none.
            Assert.Equal(new[] { "FilterText" }, notified);
            // The prefix is written back in lower case.
            Assert.Equal("ic: controls.out", keyword.SearchText);
            // The text matches any option whose id contains it, ignoring case; here it is found
            // inside Drawing.Controls.OutputFormat.
            Assert.True(keyword.IsMatch(new Option("Drawing.Controls.OutputFormat", "Output format", null, null)));
            Assert.False(keyword.IsMatch(new Option("Drawing.Layers.Prefix", "Layer prefix", null, null)));
            // A plain string is not an Option, so it never matches, even when its text would.
            Assert.False(keyword.IsMatch("Drawing.Controls.OutputFormat"));
        }

        [Fact]
        public void AlternativeTextKeywordMatchesTheIdTheTextOrTheDefaultText()
        {
            IStyleModel model = LoadModel("<AlternativeTexts><AText Id='102'>SPOOL 12</AText></AlternativeTexts>");
            var spool = new AlternativeText(102, "Spool label", model.GetAText(102), null);
            var pipe = new AlternativeText(103, "Pipe label", model.GetAText(103), null);
            var keyword = new AlternativeTextSearchKeyword();

            // 103 matches the pipe label by its id.
            keyword.ParseText("at:", "103");
            Assert.Equal(new[] { false, true }, new[] { keyword.IsMatch(spool), keyword.IsMatch(pipe) });
            // 12 matches the spool label through its text, SPOOL 12, and not 103.
            keyword.ParseText("at:", "12");
            Assert.Equal(new[] { true, false }, new[] { keyword.IsMatch(spool), keyword.IsMatch(pipe) });
            // pipe matches Pipe label by its name, ignoring case.
            keyword.ParseText("at:", "pipe");
            Assert.Equal(new[] { false, true }, new[] { keyword.IsMatch(spool), keyword.IsMatch(pipe) });
        }

        [Fact]
        public void ExportFragmentSelectsGroupsAndExportsTheirPaths()
        {
            IStyleModel model = LoadModel("<Drawing><Controls><OutputFormat>Smart DWG (DWG)</OutputFormat><Decimals>2</Decimals></Controls>" +
                                          "<Layers><Prefix>P</Prefix></Layers></Drawing>");
            // The export tree reads an option's ancestors through dynamic, so a Node with a Parent
            // and a DisplayName can serve as the pane.
            var pane = new Node { DisplayName = "Controls" };
            Func<string, Option> option = id => new Option(id, id, model.GetStyleProperty(id), pane);
            Option format = option("Drawing.Controls.OutputFormat"), decimals = option("Drawing.Controls.Decimals"), prefix = option("Drawing.Layers.Prefix");
            // The model's project-manager style is the style the fragment is exported from.
            var viewModel = new ExportFragmentViewModel(model.ProjectManagerStyle, "Export", "755629.htm");

            // The bool says whether the group starts selected. Changes shares Decimals with
            // Current but not Prefix, so it shows as partly selected, which is null.
            viewModel.AddExportGroup("Current", new HashSet<IDisplayable> { format, decimals }, true);
            viewModel.AddExportGroup("Changes", new HashSet<IDisplayable> { decimals, prefix }, false);
            ExportFragmentViewModel.ExportGroup current = viewModel.ExportGroups.First(), changes = viewModel.ExportGroups.Last();

            Assert.Equal(new bool?[] { true, null }, new[] { current.Selected, changes.Selected });
            // All three options share one pane, so the tree has a single root named after it. Each
            // item under the root carries its style value.
            Assert.Equal("Controls", viewModel.ExportRootItems.Single().DisplayName);
            Assert.Equal("Smart DWG (DWG)", viewModel.ExportRootItems.Single().ChildItems.First(i => i.AssociatedItem == format).Value);

            // Clearing a partly selected group keeps what another selected group still holds.
            current.Selected = null;
            // Clearing Current drops OutputFormat but keeps Decimals, which Changes still holds.
            // Current becomes partial, and Changes stays partial.
            Assert.Equal(new bool?[] { null, null }, new[] { current.Selected, changes.Selected });
            changes.Selected = true;
            // Selecting Changes adds Prefix. Current stays partial because OutputFormat is still
            // unselected.
            Assert.Equal(new bool?[] { null, true }, new[] { current.Selected, changes.Selected });

            viewModel.Path = Path.Combine(_dir, "fragment.xml");
            // Export writes only the selected items to Path and records whether it worked in
            // ExportSucceeded.
            viewModel.ExportCommand.Execute(null);

            Assert.True(viewModel.ExportSucceeded);
            string fragment = File.ReadAllText(viewModel.Path);
            Assert.Contains("Decimals", fragment);
            Assert.Contains("Prefix", fragment);
            Assert.DoesNotContain("OutputFormat", fragment);
        }

        private static IStyleModel LoadModel(string content)
        {
            // Wraps the content in a Style root with a name and version, in the form the sample
            // model loader reads.
            return SampleStyleFiles.Model("<Style Name='Test' Version='2'>" + content + "</Style>");
        }

        /// <summary>
        /// Writes the text into this test's folder and returns the full path, so callers can
        /// compare against it directly.
        /// </summary>
        private string Write(string name, string text)
        {
            string path = Path.Combine(_dir, name);
            File.WriteAllText(path, text);
            return path;
        }

        /// <summary>An ancestor as the export tree reads it (through dynamic: Parent and DisplayName).</summary>
        public class Node
        {
            /// <summary>
            /// A null Parent ends the ancestor chain, so this Node is a root.
            /// </summary>
            public object Parent { get; set; }

            public string DisplayName { get; set; }
        }
    }
}
