using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Pelrenor.PersonalISOGEN.ISOGENControlPanel.Models
{
    /// <summary>
    /// A report of the style, the section Reports.&lt;Name&gt;: whether it is produced (Enabled), its
    /// output file type (FileType), its columns (the Columns collection: AttributeName, Start,
    /// MaxChars, Context, Enabled, Group, Justification, Comment) and the attribute-map
    /// validations it offers (the AttMapValidations collection: Context, IsogenAttributeName).
    /// Its Append flag lives in the style's Supplementary.ReportFiles entry of its file type.
    /// A column spans from its Start to the next column of its group; the last one spans MaxChars.
    /// </summary>
    public class ReportDefinition : INotifyPropertyChanged
    {
        public const string NeutralReportName = "NeutralReportFile";
        public const string ReportsSection = "Reports";
        public const string ReportFilesPath = "Supplementary.ReportFiles";

        internal const string AttributeNameMember = "AttributeName";
        internal const string StartMember = "Start";
        internal const string MaxCharsMember = "MaxChars";
        internal const string GroupMember = "Group";

        private const string EnabledMember = "Enabled";
        private const string FileTypeMember = "FileType";
        private const string AppendMember = "Append";
        private const string ColumnsCollection = "Columns";
        private const string ValidationsCollection = "AttMapValidations";
        private const string ContextMember = "Context";
        private const string IsogenAttributeNameMember = "IsogenAttributeName";

        private readonly IStyleModel _model;
        private readonly StyleNode _node;

        public ReportDefinition(IStyleModel model, string name)
        {
            _model = model;
            Name = name;
            _node = model.GetStyleNode(Path);
            ReportSettingsCollectionNode = model.GetStyleCollection(Path + "." + ColumnsCollection);
            if (_node == null || ReportSettingsCollectionNode == null)
            {
                throw new ArgumentException("The style configuration describes no report columns at " + Path, "name");
            }

            AttributeLocator = new ReportAttributeLocator(() => SortedColumns.ToList());
            ReportGroups = new ReportColumnGroups(this);
            model.StylePropertyChanged += OnStylePropertyChanged;
            model.StyleCollectionChanged += OnStyleCollectionChanged;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public string Name { get; private set; }

        /// <summary>The style path of the report's section, "Reports.&lt;Name&gt;".</summary>
        public string Path
        {
            get { return ReportsSection + "." + Name; }
        }

        /// <summary>The type of the output file the engine writes for this report.</summary>
        public string FileType
        {
            get { return Convert.ToString(_node[FileTypeMember]); }
        }

        /// <summary>Whether the report is produced; raises PropertyChanged("IsEnabled") when it changes.</summary>
        public bool IsEnabled
        {
            get { return true.Equals(_node[EnabledMember]); }
            set
            {
                if (value != IsEnabled)
                {
                    _node[EnabledMember] = value;
                }
            }
        }

        /// <summary>
        /// Whether the report file is appended to rather than replaced; false when the style has no
        /// report file entry for this file type (setting it adds one).
        /// </summary>
        public bool Append
        {
            get
            {
                StyleNode reportFile = FindReportFile(false);
                return reportFile != null && true.Equals(reportFile[AppendMember]);
            }
            set
            {
                StyleNode reportFile = FindReportFile(true);
                if (reportFile != null)
                {
                    reportFile[AppendMember] = value;
                }
            }
        }

        /// <summary>A neutral report keeps its columns in groups, each laid out on its own.</summary>
        public bool IsNeutralReport
        {
            get { return string.Equals(Name, NeutralReportName, StringComparison.OrdinalIgnoreCase); }
        }

        /// <summary>The report's columns in style order.</summary>
        public StyleCollectionNode ReportSettingsCollectionNode { get; private set; }

        /// <summary>The columns ordered by group (in ReportGroups order), then by Start.</summary>
        public IEnumerable<StyleNode> SortedColumns
        {
            get
            {
                List<string> groups = ReportGroups.Groups.Select(g => g.GroupName).ToList();
                return ReportSettingsCollectionNode
                    .OrderBy(c => groups.FindIndex(g => IsInGroup(c, g)))
                    .ThenBy(GetStart)
                    .ToList();
            }
        }

        /// <summary>Places the columns of the whole report.</summary>
        public ReportAttributeLocator AttributeLocator { get; private set; }

        public ReportColumnGroups ReportGroups { get; private set; }

        /// <summary>The attributes, by context, whose value lists this report offers.</summary>
        public IEnumerable<AttributeMapValidation> AttMapValidations
        {
            get
            {
                StyleCollectionNode validations = _model.GetStyleCollection(Path + "." + ValidationsCollection);
                if (validations == null)
                {
                    return Enumerable.Empty<AttributeMapValidation>();
                }

                return validations
                    .Select(v => new AttributeMapValidation(Convert.ToString(v[ContextMember]), Convert.ToString(v[IsogenAttributeNameMember])))
                    .ToList();
            }
        }

        /// <summary>True when a column shows the attribute (compared by ISOGEN name).</summary>
        public bool HasColumn(ReportedAttribute attribute)
        {
            return ReportSettingsCollectionNode.Any(c => ShowsAttribute(c, attribute.Id));
        }

        /// <summary>
        /// Removes the first column showing the attribute (by stored or ISOGEN name), moving the
        /// later columns of its group into its place. Returns the column to select afterwards (the
        /// one before it in its group, else the first left), or null when none matched or none is left.
        /// </summary>
        public StyleNode RemoveColumn(string name)
        {
            StyleNode column = ReportSettingsCollectionNode.FirstOrDefault(c => ShowsAttribute(c, name));
            if (column == null)
            {
                return null;
            }

            List<StyleNode> sorted = SortedColumns.ToList();
            AttributeLocator.RelocateAfterNode(sorted, column);
            List<StyleNode> groupColumns = sorted.Where(c => SameGroup(c, column)).ToList();
            int index = groupColumns.IndexOf(column);
            ReportSettingsCollectionNode.Remove(column);
            groupColumns.RemoveAt(index);
            return groupColumns.Count == 0 ? null : groupColumns[Math.Max(0, index - 1)];
        }

        /// <summary>The width of a column: up to the next column of its group, or MaxChars for the last.</summary>
        public int GetWidth(StyleNode column)
        {
            return GetWidth(SortedColumns.ToList(), column);
        }

        /// <summary>
        /// Sets the width of a column by moving the later columns of its group; for the last column
        /// of its group it sets MaxChars. Widths below 1 count as 1.
        /// </summary>
        public void SetWidth(StyleNode column, int width)
        {
            width = Math.Max(1, width);
            List<StyleNode> groupColumns = SortedColumns.Where(c => SameGroup(c, column)).ToList();
            int index = groupColumns.IndexOf(column);
            if (index < 0)
            {
                return;
            }

            if (index == groupColumns.Count - 1)
            {
                column[MaxCharsMember] = width;
                return;
            }

            int delta = width - GetWidth(groupColumns, column);
            for (int i = index + 1; i < groupColumns.Count && delta != 0; i++)
            {
                SetStart(groupColumns[i], GetStart(groupColumns[i]) + delta);
            }
        }

        /// <summary>The ISOGEN name of a stored attribute name (the name itself when the attribute map has none).</summary>
        internal static string GetIsogenName(IStyleModel model, string attributeName)
        {
            string isogenName = model.ProjectManagerStyle.AttributeMap.GetIsogenAttribute(attributeName);
            return string.IsNullOrEmpty(isogenName) ? attributeName : isogenName;
        }

        /// <summary>The width of a column among these sorted columns.</summary>
        internal static int GetWidth(IList<StyleNode> sortedColumns, StyleNode column)
        {
            int start = GetStart(column);
            StyleNode next = sortedColumns
                .Skip(sortedColumns.IndexOf(column) + 1)
                .FirstOrDefault(c => SameGroup(c, column) && GetStart(c) > start);
            return next == null ? Math.Max(1, Convert.ToInt32(column[MaxCharsMember])) : GetStart(next) - start;
        }

        internal static int GetStart(StyleNode column)
        {
            return Convert.ToInt32(column[StartMember]);
        }

        internal static void SetStart(StyleNode column, int start)
        {
            start = Math.Max(1, start);
            if (GetStart(column) != start)
            {
                column[StartMember] = start;
            }
        }

        internal static bool SameGroup(StyleNode column, StyleNode other)
        {
            return IsInGroup(column, Convert.ToString(other[GroupMember]));
        }

        internal static bool IsInGroup(StyleNode column, string groupName)
        {
            return string.Equals(Convert.ToString(column[GroupMember]), groupName ?? string.Empty, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>True when the column's attribute is the named one; both names may be Project Manager or ISOGEN names.</summary>
        private bool ShowsAttribute(StyleNode column, string name)
        {
            string stored = Convert.ToString(column[AttributeNameMember]);
            return string.Equals(stored, name, StringComparison.OrdinalIgnoreCase)
                || string.Equals(GetIsogenName(_model, stored), GetIsogenName(_model, name), StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>The Supplementary.ReportFiles entry of this report's file type, added when create is set.</summary>
        private StyleNode FindReportFile(bool create)
        {
            StyleCollectionNode reportFiles = _model.GetStyleCollection(ReportFilesPath);
            if (reportFiles == null)
            {
                return null;
            }

            StyleNode reportFile = reportFiles.FirstOrDefault(f => string.Equals(Convert.ToString(f[FileTypeMember]), FileType, StringComparison.OrdinalIgnoreCase));
            if (reportFile == null && create)
            {
                reportFile = reportFiles[reportFiles.Add()];
                reportFile[FileTypeMember] = FileType;
            }

            return reportFile;
        }

        private void OnStylePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            string path = e.PropertyName ?? string.Empty;
            if (path == Path + "." + EnabledMember)
            {
                RaisePropertyChanged("IsEnabled");
            }
            else if (path.StartsWith(Path + "." + ColumnsCollection + ".", StringComparison.Ordinal))
            {
                ColumnsChanged();
            }
            else if (path.StartsWith(ReportFilesPath + ".", StringComparison.Ordinal))
            {
                RaisePropertyChanged("Append");
            }
        }

        private void OnStyleCollectionChanged(object sender, EventArgs e)
        {
            if (ReferenceEquals(sender, ReportSettingsCollectionNode))
            {
                ColumnsChanged();
            }
        }

        private void ColumnsChanged()
        {
            ReportGroups.Refresh();
            foreach (ReportColumnGroup group in ReportGroups.Groups)
            {
                group.DataChanged(true, true);
            }

            RaisePropertyChanged("SortedColumns");
        }

        private void RaisePropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }

    /// <summary>
    /// An attribute, in a context, whose value list a report offers.
    /// </summary>
    public class AttributeMapValidation
    {
        public AttributeMapValidation(string context, string isogenAttributeName)
        {
            Context = context ?? string.Empty;
            IsogenAttributeName = isogenAttributeName;
        }

        /// <summary>The POD context; empty for all contexts.</summary>
        public string Context { get; private set; }

        public string IsogenAttributeName { get; private set; }
    }
}
