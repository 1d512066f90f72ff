using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

namespace Pelrenor.PersonalISOGEN.ISOGENControlPanel.Models
{
    /// <summary>
    /// The column groups of a report (the values of the columns' Group: the configured valid
    /// values first, then any others found), and the selected group.
    /// </summary>
    public class ReportColumnGroups : INotifyPropertyChanged
    {
        private readonly ReportDefinition _reportDefinition;
        private readonly ObservableCollection<ReportColumnGroup> _groups = new ObservableCollection<ReportColumnGroup>();
        private ReportColumnGroup _selectedGroup;

        internal ReportColumnGroups(ReportDefinition reportDefinition)
        {
            _reportDefinition = reportDefinition;
            Groups = new ReadOnlyObservableCollection<ReportColumnGroup>(_groups);
            StylePropertyDescriptor groupDescriptor = reportDefinition.ReportSettingsCollectionNode.GetMemberPropertyDescriptor(ReportDefinition.GroupMember);
            if (groupDescriptor != null)
            {
                AddGroups(groupDescriptor.ValidValues.Select(v => v.Value));
            }

            Refresh();
            if (_groups.Count == 0)
            {
                AddGroups(new[] { groupDescriptor == null ? string.Empty : Convert.ToString(groupDescriptor.DefaultValue) });
            }

            _selectedGroup = _groups[0];
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public ReadOnlyObservableCollection<ReportColumnGroup> Groups { get; private set; }

        /// <summary>The group being edited; the first group until another is selected.</summary>
        public ReportColumnGroup SelectedGroup
        {
            get { return _selectedGroup; }
            set
            {
                _selectedGroup = value;
                RaisePropertyChanged("SelectedGroup");
            }
        }

        /// <summary>Adds a group for every new Group value of the columns.</summary>
        internal void Refresh()
        {
            AddGroups(_reportDefinition.ReportSettingsCollectionNode.Select(c => Convert.ToString(c[ReportDefinition.GroupMember])));
        }

        private void AddGroups(IEnumerable<string> names)
        {
            foreach (string name in names)
            {
                if (!_groups.Any(g => string.Equals(g.GroupName, name, StringComparison.OrdinalIgnoreCase)))
                {
                    _groups.Add(new ReportColumnGroup(_reportDefinition, name));
                }
            }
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
    /// The columns of a report with one Group value, laid out on their own.
    /// </summary>
    public class ReportColumnGroup : INotifyPropertyChanged
    {
        private readonly ReportDefinition _reportDefinition;
        private List<StyleNode> _sortedColumns;

        internal ReportColumnGroup(ReportDefinition reportDefinition, string groupName)
        {
            _reportDefinition = reportDefinition;
            GroupName = groupName ?? string.Empty;
            AttributeLocator = new ReportAttributeLocator(() => SortedColumns.ToList());
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public string GroupName { get; private set; }

        /// <summary>The group's columns by Start; kept until DataChanged refreshes them.</summary>
        public IEnumerable<StyleNode> SortedColumns
        {
            get
            {
                return _sortedColumns ?? (_sortedColumns = _reportDefinition.ReportSettingsCollectionNode
                           .Where(c => ReportDefinition.IsInGroup(c, GroupName))
                           .OrderBy(ReportDefinition.GetStart)
                           .ToList());
            }
        }

        public ReportAttributeLocator AttributeLocator { get; private set; }

        /// <summary>
        /// Tells the group its columns changed: refresh drops the kept SortedColumns, notify raises
        /// PropertyChanged("SortedColumns").
        /// </summary>
        public void DataChanged(bool refresh, bool notify)
        {
            if (refresh)
            {
                _sortedColumns = null;
            }

            if (notify)
            {
                PropertyChangedEventHandler handler = PropertyChanged;
                if (handler != null)
                {
                    handler(this, new PropertyChangedEventArgs("SortedColumns"));
                }
            }
        }

        public override string ToString()
        {
            return GroupName;
        }
    }
}
