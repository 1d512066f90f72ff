using System;
using System.Collections.Generic;
using System.Linq;

namespace Pelrenor.PersonalISOGEN.ISOGENControlPanel.Models
{
    /// <summary>
    /// Places the columns of a report (or of one group of a neutral report) by their Start: where a
    /// new column goes, and how the others move when a column is removed or dragged. Columns of
    /// different groups never move each other.
    /// </summary>
    public class ReportAttributeLocator
    {
        private readonly Func<IList<StyleNode>> _columns;

        internal ReportAttributeLocator(Func<IList<StyleNode>> columns)
        {
            _columns = columns;
        }

        /// <summary>The start for a new column after the located columns.</summary>
        public int GetNextStart()
        {
            return GetNextStart(_columns());
        }

        /// <summary>The start for a new column after these: the end of the last one (by Start), or 1 when there are none.</summary>
        public int GetNextStart(IList<StyleNode> visibleColumns)
        {
            if (visibleColumns.Count == 0)
            {
                return 1;
            }

            StyleNode last = visibleColumns.OrderBy(ReportDefinition.GetStart).Last();
            return ReportDefinition.GetStart(last) + Math.Max(1, Convert.ToInt32(last[ReportDefinition.MaxCharsMember]));
        }

        /// <summary>
        /// Moves the columns after the node (in these sorted columns, same group) back by the node's
        /// width, so they close the gap the node leaves when it is removed.
        /// </summary>
        public void RelocateAfterNode(IList<StyleNode> sortedColumns, StyleNode node)
        {
            int index = sortedColumns.IndexOf(node);
            if (index < 0)
            {
                return;
            }

            int width = ReportDefinition.GetWidth(sortedColumns, node);
            foreach (StyleNode column in sortedColumns.Skip(index + 1).Where(c => ReportDefinition.SameGroup(c, node)).ToList())
            {
                ReportDefinition.SetStart(column, ReportDefinition.GetStart(column) - width);
            }
        }

        /// <summary>
        /// Moves the column at sourceIndex of the sorted list to targetInsertionIndex (an index of the
        /// list before the move; Count appends) and lays the columns out again: each group starts
        /// where it started before and every column keeps its width.
        /// </summary>
        public void RelocateItems(IList<StyleNode> sortedList, int sourceIndex, int targetInsertionIndex)
        {
            if (sourceIndex < 0 || sourceIndex >= sortedList.Count)
            {
                return;
            }

            targetInsertionIndex = Math.Max(0, Math.Min(targetInsertionIndex, sortedList.Count));
            Dictionary<StyleNode, int> widths = sortedList.ToDictionary(c => c, c => ReportDefinition.GetWidth(sortedList, c));

            List<StyleNode> moved = sortedList.ToList();
            StyleNode item = moved[sourceIndex];
            moved.RemoveAt(sourceIndex);
            moved.Insert(targetInsertionIndex > sourceIndex ? targetInsertionIndex - 1 : targetInsertionIndex, item);

            foreach (IGrouping<string, StyleNode> group in moved.GroupBy(c => Convert.ToString(c[ReportDefinition.GroupMember]), StringComparer.OrdinalIgnoreCase))
            {
                int start = group.Min(c => ReportDefinition.GetStart(c));
                foreach (StyleNode column in group)
                {
                    ReportDefinition.SetStart(column, start);
                    start += widths[column];
                }
            }
        }
    }
}
