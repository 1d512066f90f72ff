/*
 * Helpers for the tests: SampleStyleFiles gives each test its own style file in a new temp folder
 * and builds models and navigation categories over it, Reporter keeps messages in a plain
 * observable list, and NavigationState holds a selection and raises PropertyChanged for the group
 * and the report. The sample style and the navigation hierarchy are found by walking up from the
 * test assembly's folder to the first folder that holds them.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.Models;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.SharedComponents;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.SharedComponents.Navigation;
using Pelrenor.PersonalISOGEN.ProjectManagerNet.StyleHandling;

namespace Pelrenor.PersonalISOGEN.ISOGENControlPanel.Tests
{
    /// <summary>Styles in fresh temp folders: examples/SampleStyle/SampleStyle.xml or given XML.</summary>
    internal static class SampleStyleFiles
    {
        public static string Copy(string xml = null)
        {
            // A new GUID per call gives every copy its own folder, so files written beside the
            // style, such as fragments and logs, never collide between tests; the folders are not
            // deleted afterwards.
            string folder = Path.Combine(Path.GetTempPath(), "icp-style-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            string path = Path.Combine(folder, "SampleStyle.xml");
            // Given XML is written as it is, and the sample is then not looked up at all.
            if (xml != null)
            {
                File.WriteAllText(path, xml);
                return path;
            }
            var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            // If no ancestor holds the sample, Parent eventually returns null and the next check
            // throws NullReferenceException.
            while (!File.Exists(Path.Combine(dir.FullName, "examples", "SampleStyle", "SampleStyle.xml")))
                dir = dir.Parent;
            File.Copy(Path.Combine(dir.FullName, "examples", "SampleStyle", "SampleStyle.xml"), path);
            return path;
        }

        /// <summary>The model the start makes of a style file.</summary>
        public static IStyleModel Model(string xml = null)
        {
            string path = Copy(xml);
            // The model's TemplatePath is this copy's path, which the tests read back and save to.
            return StyleModelFactory.FromStyle(new Style(path), path);
        }

        /// <summary>The categories of the shipped src/NavigationHierarchy.xml over the model.</summary>
        public static List<Category> Hierarchy(IStyleModel model)
        {
            var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (!File.Exists(Path.Combine(dir.FullName, "src", "NavigationHierarchy.xml")))
                dir = dir.Parent;
            // Only the root's direct Category children are loaded, each over the given model.
            return XDocument.Load(Path.Combine(dir.FullName, "src", "NavigationHierarchy.xml")).Root
                .Elements("Category").Select(e => Category.LoadFromXElement(e, model, null)).ToList();
        }
    }

    internal class Reporter : IMessageReporterService
    {
        /// <summary>
        /// The two levels are combined as flags.
        /// </summary>
        public ErrorLevel LogLevel => ErrorLevel.SystemError | ErrorLevel.UserError;
        public ObservableCollection<IMessage> Messages { get; } = new ObservableCollection<IMessage>();
        /// <summary>
        /// ReportMessage only adds to the list and never navigates, unlike the reporter the ribbon
        /// test works around.
        /// </summary>
        public void ReportMessage(IMessage message) => Messages.Add(message);
        public void RemoveMessage(IMessage message) => Messages.Remove(message);
        public void ClearMessages() => Messages.Clear();
    }

    /// <summary>The selection the views read from the navigation (the real service loads views).</summary>
    internal class NavigationState : INavigationStateService
    {
        private GroupBase _group;
        private Report _report;

        /// <summary>
        /// The empty delegate lets the setters raise the event without a null check.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged = delegate { };

        /// <summary>
        /// There is no hierarchy, and GlobalSearch always reports no match.
        /// </summary>
        public IHierarchyNode<Category> Hierarchy => null;
        public Category SelectedCategory { get; set; }
        public int SelectedCategoryIndex { get; set; }
        public int SelectedGroupIndex { get; set; }
        public bool GlobalSearch(string rawText, string filterText, IEnumerable<ISearchKeyword> keywords) => false;

        public GroupBase SelectedGroup
        {
            get { return _group; }
            // The event is raised on every set, even when the value has not changed.
            set { _group = value; PropertyChanged(this, new PropertyChangedEventArgs("SelectedGroup")); }
        }

        public Report SelectedReport
        {
            get { return _report; }
            set { _report = value; PropertyChanged(this, new PropertyChangedEventArgs("SelectedReport")); }
        }
    }
}
