/*
 * Lets the user reorder the StyleNode items of a ListBox by dragging them. The attached IsEnabled
 * property turns this on or off: it finds or creates the one behavior kept for that list and hooks
 * or unhooks its Telerik drag-drop handlers. A drag starts only on the selected item and carries
 * that node in its payload. Drag enter and drag over find the item under the cursor and whether
 * the drop falls before or after it, and GiveFeedback shows that with arrows on the drag visual.
 * On drop the node is moved through the selected report's attribute locator and then reselected;
 * _dropDirection and _dragVisual carry state between these handlers.
 */
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.Models;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.SharedComponents;
using Microsoft.Practices.ServiceLocation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Pelrenor.PersonalISOGEN.ISOGENControlPanel
{
    /// <summary>
    /// Each instance serves exactly one ListBox, the one in AssociatedObject, and all handler
    /// methods read the list from there rather than from the event sender.
    /// </summary>
    public class ListBoxDragDropBehavior
    {
        private ListBox _associatedObject;

        public ListBox AssociatedObject
        {
            get { return _associatedObject; }
            set
            {
                _associatedObject = value;
            }
        }

        /// <summary>
        /// Half of the item under the cursor that a drop would land on; None when the cursor is
        /// over no item of this list.
        /// </summary>
        private enum DropDirection
        {
            None,
            Before,
            After
        }

        /// <summary>
        /// One TextBlock reused as the drag visual for every drag from this list; OnDragInitialise
        /// sets its text and OnGiveFeedback rewrites it.
        /// </summary>
        private readonly TextBlock _dragVisual = new TextBlock
        {
            Text = "",
            Background = Brushes.Black,
            Foreground = Brushes.White,
            Opacity = 1
        };
        /// <summary>
        /// One behavior per ListBox, so enabling and disabling the same list reach the same
        /// handlers. The lists are held weakly, so a closed view's list and behavior are released.
        /// </summary>
        private static readonly ConditionalWeakTable<ListBox, ListBoxDragDropBehavior> _instances = new ConditionalWeakTable<ListBox, ListBoxDragDropBehavior>();
        /// <summary>
        /// Written by the drag enter, over and leave handlers and read by OnGiveFeedback to choose
        /// the cursor and arrow.
        /// </summary>
        private DropDirection _dropDirection = DropDirection.None;

        /// <summary>
        /// Attached bool that turns drag reordering on or off for the ListBox it is set on.
        /// </summary>
        public static readonly DependencyProperty IsEnabledProperty =
            DependencyProperty.RegisterAttached("IsEnabled", typeof(bool), typeof(ListBoxDragDropBehavior), new PropertyMetadata(OnIsEnabledPropertyChanged));

        #region IsEnabledProperty
        public static bool GetIsEnabled(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsEnabledProperty);
        }

        public static void SetIsEnabled(DependencyObject obj, bool value)
        {
            // obj must be a ListBox, because a null key makes ConditionalWeakTable.GetValue throw.
            ListBoxDragDropBehavior behavior = GetAttachedBehavior(obj as ListBox);
            behavior.AssociatedObject = obj as ListBox;

            if (value)
            {
                // Initialize first unhooks and then hooks the handlers, so enabling twice still
                // leaves one subscription for each event.
                behavior.Initialize();
            }
            else
            {
                behavior.CleanUp();
            }

            // When the value changes, this raises OnIsEnabledPropertyChanged, which calls
            // SetIsEnabled again; that second SetValue stores an equal value, so WPF raises no
            // further change and the recursion stops.
            obj.SetValue(IsEnabledProperty, value);
        }

        /// <summary>
        /// Handles IsEnabled values set from XAML or bindings, which bypass SetIsEnabled, by
        /// routing them back through it.
        /// </summary>
        public static void OnIsEnabledPropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            SetIsEnabled(dependencyObject, (bool)e.NewValue);
        }

        #endregion

        private static ListBoxDragDropBehavior GetAttachedBehavior(ListBox listBox)
        {
            // GetValue creates the behavior only the first time a list is seen and returns that
            // same instance afterwards.
            return _instances.GetValue(listBox, list => new ListBoxDragDropBehavior { AssociatedObject = list });
        }

        protected virtual void Initialize()
        {
            UnsubscribeFromDragDropEvents();
            SubscribeToDragDropEvents();
        }

        protected virtual void CleanUp()
        {
            UnsubscribeFromDragDropEvents();
        }

        private void SubscribeToDragDropEvents()
        {
            Telerik.Windows.DragDrop.DragDropManager.AddDragInitializeHandler(AssociatedObject, OnDragInitialise);
            Telerik.Windows.DragDrop.DragDropManager.AddGiveFeedbackHandler(AssociatedObject, OnGiveFeedback);
            Telerik.Windows.DragDrop.DragDropManager.AddDropHandler(AssociatedObject, OnDrop);
            Telerik.Windows.DragDrop.DragDropManager.AddDragEnterHandler(AssociatedObject, OnDragEnter);
            Telerik.Windows.DragDrop.DragDropManager.AddDragLeaveHandler(AssociatedObject, OnDragLeave);
            Telerik.Windows.DragDrop.DragDropManager.AddDragOverHandler(AssociatedObject, OnDragOver);
        }

        private void UnsubscribeFromDragDropEvents()
        {
            Telerik.Windows.DragDrop.DragDropManager.RemoveDragInitializeHandler(AssociatedObject, OnDragInitialise);
            Telerik.Windows.DragDrop.DragDropManager.RemoveGiveFeedbackHandler(AssociatedObject, OnGiveFeedback);
            Telerik.Windows.DragDrop.DragDropManager.RemoveDropHandler(AssociatedObject, OnDrop);
            Telerik.Windows.DragDrop.DragDropManager.RemoveDragEnterHandler(AssociatedObject, OnDragEnter);
            Telerik.Windows.DragDrop.DragDropManager.RemoveDragLeaveHandler(AssociatedObject, OnDragLeave);
            Telerik.Windows.DragDrop.DragDropManager.RemoveDragOverHandler(AssociatedObject, OnDragOver);
        }

        /// <summary>
        /// True only when the point where the drag started lies over the item that is currently
        /// selected. ItemsSource gives the selected item's position and the item containers give
        /// the position under the cursor, so both indices count in the same order.
        /// </summary>
        private bool AllowDrag(ListBox list, StyleNode draggedItem, Point mousePos)
        {
            IList<StyleNode> sortedList = list.ItemsSource.Cast<StyleNode>().ToList<StyleNode>();
            int sourceIndex = sortedList.IndexOf(draggedItem);

            // Truncating drops the horizontal fraction: 3.8 becomes item 3, while -1 stays -1 and
            // fails the check.
            double index = IndexUnderDragCursor(list, mousePos);
            int underCursorIndex = (int)index;

            return underCursorIndex != -1 && sourceIndex != -1 && underCursorIndex == sourceIndex;
        }

        /// <summary>
        /// Removes the arrow left by the previous feedback call and then adds the one for the
        /// current direction, so arrows never pile up on the quoted text.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Globalization", "CA1303:Do not pass literals as localized parameters", MessageId = "System.Windows.Controls.TextBlock.set_Text(System.String)")]
        private void OnGiveFeedback(object sender, Telerik.Windows.DragDrop.GiveFeedbackEventArgs e)
        {
            string beforeIndicator = "◄◄";
            string afterIndicator = "►►";
            string text = _dragVisual.Text.Replace(beforeIndicator, "");
            text = text.Replace(afterIndicator, "");

            switch (_dropDirection)
            {
                case DropDirection.None:
                    e.SetCursor(Cursors.Arrow);
                    break;

                case DropDirection.Before:
                    e.SetCursor(Cursors.Hand);
                    text = beforeIndicator + text;
                    break;

                case DropDirection.After:
                    e.SetCursor(Cursors.Hand);
                    text = text + afterIndicator;
                    break;

                default:
                    break;
            }

            _dragVisual.Text = text;
            // Marking the event handled keeps the cursor set here from being replaced by the
            // default drag cursor.
            e.Handled = true;
        }

        /// <summary>
        /// Starts a drag only when the mouse went down on the selected StyleNode; otherwise the
        /// event is left unchanged.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Globalization", "CA1303:Do not pass literals as localized parameters", MessageId = "System.Windows.Controls.TextBlock.set_Text(System.String)")]
        private void OnDragInitialise(object sender, Telerik.Windows.DragDrop.DragInitializeEventArgs e)
        {
            ListBox listBox = AssociatedObject;

            if (listBox == null) return;

            StyleNode draggedItem = listBox.SelectedItem as StyleNode;

            if (draggedItem == null)
                return;

            IList<StyleNode> sortedList = listBox.ItemsSource.Cast<StyleNode>().ToList<StyleNode>();
            int sourceIndex = sortedList.IndexOf(draggedItem);

            // sourceIndex is -1 when the selected item is missing from ItemsSource;
            // ContainerFromIndex then gives no ListBoxItem, so the early return below handles that
            // case too.
            var itemToDrag = GetListBoxItem(sourceIndex);
            // No container (not generated yet, or virtualized out of view): nothing to drag from.
            if (itemToDrag == null) return;
            // RelativeStartPoint is taken relative to the selected item's container and converted
            // into list coordinates, which is the frame IndexUnderDragCursor works in.
            var transform = itemToDrag.TransformToAncestor(listBox);
            var mousePos = transform.Transform(e.RelativeStartPoint);

            if (AllowDrag(listBox, draggedItem, mousePos))
            {
                e.AllowedEffects = DragDropEffects.All;

                // The "DraggedData" entry holds the node itself and is what GetDraggedItem reads
                // back on enter, over and drop; "Text" holds the quoted AttributeName value that
                // the visual also shows.
                var payload = Telerik.Windows.DragDrop.DragDropPayloadManager.GeneratePayload(null);
                string text = "\"" + draggedItem.GetExpandedPropertyValue("AttributeName") + "\"";
                payload.SetData("Text", text);
                payload.SetData("DraggedData", draggedItem);

                _dragVisual.Text = text;
                e.DragVisual = _dragVisual;
                // Places the visual 15 pixels to the right of where the drag started.
                e.DragVisualOffset = new Point(e.RelativeStartPoint.X + 15, e.RelativeStartPoint.Y);
                e.Data = payload;
            }
        }

        /// <summary>
        /// Shared by drag enter and drag over. It recomputes _dropDirection and the allowed effect
        /// from the cursor position, and only drags whose payload node is in this list's
        /// ItemsSource are considered.
        /// </summary>
        private void DoOnDragOverEnter(Telerik.Windows.DragDrop.DragEventArgs e, bool selectItem)
        {
            // Reset first so that a drag from elsewhere, or a cursor between items, shows no
            // arrow.
            _dropDirection = DropDirection.None;
            if (DraggedItemIsMine(e.Data))
            {
                var listBox = AssociatedObject;

                var position = e.GetPosition(AssociatedObject);
                DragDropEffects showCursor = DragDropEffects.None;

                if (listBox != null)
                {
                    double index = IndexUnderDragCursor(listBox, position);

                    // The fraction is the horizontal position inside the item: 2.3 is Before item
                    // 2 and 2.7 is After it.
                    if (index > -1)
                    {
                        showCursor = DragDropEffects.Move;

                        // Determine drop direction
                        if (index - Math.Floor(index) >= 0.5)
                        {
                            _dropDirection = DropDirection.After;
                        }
                        else
                        {
                            _dropDirection = DropDirection.Before;
                        }

                        // Only drag over passes true, so the item under the cursor becomes
                        // selected while the user moves across the list, but not on the first
                        // enter.
                        if (selectItem)
                        {
                            // Select item under cursor
                            listBox.SelectedItem = listBox.Items[(int)index];
                        }
                    }
                }

                // Move over an item and None elsewhere; when the payload belongs to another list,
                // Effects is left as the caller set it.
                e.Effects = showCursor;
            }
        }

        private void OnDragOver(object sender, Telerik.Windows.DragDrop.DragEventArgs e)
        {
            DoOnDragOverEnter(e, true);
        }

        private void OnDragEnter(object sender, Telerik.Windows.DragDrop.DragEventArgs e)
        {
            DoOnDragOverEnter(e, false);
        }

        /// <summary>
        /// Clears the direction so the next feedback call shows the plain arrow and no drop marker.
        /// </summary>
        private void OnDragLeave(object sender, Telerik.Windows.DragDrop.DragEventArgs e)
        {
            e.Effects = DragDropEffects.None;
            _dropDirection = DropDirection.None;
        }

        /// <summary>
        /// Null when the payload has no "DraggedData" entry or it is not a StyleNode.
        /// </summary>
        private static StyleNode GetDraggedItem(object data)
        {
            return Telerik.Windows.DragDrop.DragDropPayloadManager.GetDataFromObject(data, "DraggedData") as StyleNode;
        }

        /// <summary>
        /// Position of the payload's node in sortedList, or -1 when the payload has no node or the
        /// node is not in the list.
        /// </summary>
        private static int GetSourceIndex(IList<StyleNode> sortedList, object data)
        {
            int sourceIndex = -1;
            var draggedItem = GetDraggedItem(data);

            if (draggedItem != null)
            {
                sourceIndex = sortedList.IndexOf(draggedItem);
            }
            return sourceIndex;
        }

        /// <summary>
        /// True when the payload carries a node from this list's ItemsSource, which limits
        /// reordering to the list the drag started from.
        /// </summary>
        private bool DraggedItemIsMine(object data)
        {
            var listbox = AssociatedObject;
            IList<StyleNode> sortedList = listbox.ItemsSource.Cast<StyleNode>().ToList<StyleNode>();

            return GetSourceIndex(sortedList, data) > -1;
        }

        private void OnDrop(object sender, Telerik.Windows.DragDrop.DragEventArgs e)
        {
            if (DraggedItemIsMine(e.Data))
            {
                var listbox = AssociatedObject;

                if (listbox != null)
                {
                    IList<StyleNode> sortedList = listbox.ItemsSource.Cast<StyleNode>().ToList<StyleNode>();
                    int sourceIndex = GetSourceIndex(sortedList, e.Data);

                    if (sourceIndex > -1)
                    {
                        // The target index rounds the cursor position to the nearest gap between
                        // items. For example, 2.7 becomes 3.2 and is truncated to 3, so the drop
                        // goes after item 2; 2.3 stays at 2, before item 2.
                        double index = IndexUnderDragCursor(listbox, e.GetPosition(listbox));
                        if (index - Math.Floor(index) >= 0.5)
                        {
                            index += 0.5;
                        }
                        // A cursor over no item gives -1, which means the end of the list.
                        if (index == -1) index = sortedList.Count;
                        var navStateSvc = ServiceLocator.Current.GetInstance<INavigationStateService>();
                        var selectedReport = navStateSvc.SelectedReport;
                        if (selectedReport != null)
                        {
                            ReportAttributeLocator locator = null;
                            // Neutral reports keep an attribute locator on the selected report
                            // group, and other reports keep one on the report definition.
                            if (selectedReport.ReportDefinition.IsNeutralReport)
                            {
                                locator = selectedReport.ReportDefinition.ReportGroups.SelectedGroup.AttributeLocator;
                            }
                            else
                            {
                                locator = selectedReport.ReportDefinition.AttributeLocator;
                            }

                            if (locator != null)
                            {
                                // RelocateItems receives the list snapshot, the old index and the
                                // gap index worked out above.
                                locator.RelocateItems(sortedList, sourceIndex, (int)index);
                                if (selectedReport.ReportDefinition.IsNeutralReport)
                                {
                                    // Only neutral reports tell their selected group that its data
                                    // has changed.
                                    selectedReport.ReportDefinition.ReportGroups.SelectedGroup.DataChanged(true, true);
                                }
                            }
                        }

                        // set the selection to the dragged item since the sorted list has changed
                        listbox.SelectedItem = GetDraggedItem(e.Data);
                    }
                }
            }
            else
            {
                // A drop from another list changes nothing here and only clears the direction
                // marker.
                _dropDirection = DropDirection.None;
            }
        }

        /// <summary>
        /// Returns the item index plus the fraction of that item's width lying left of the point,
        /// or -1 when no generated container contains it. Example: item 2 spans X from 100 to 200
        /// in list coordinates; a point at X 170 gives 2 + 70/100 = 2.7.
        /// </summary>
        private double IndexUnderDragCursor(ListBox listBox, Point mousePos)
        {
            double result = -1;

            // Items with no container are skipped, so a point over them counts as over no item.
            for (int i = 0; i < listBox.Items.Count; ++i)
            {
                var item = GetListBoxItem(i);

                if (item != null)
                {
                    var transform = item.TransformToAncestor(listBox);
                    var itemBounds = VisualTreeHelper.GetDescendantBounds(item);
                    var itemBoundsInList = transform.TransformBounds(itemBounds);

                    if (itemBoundsInList.Contains(mousePos))
                    {
                        result = i + ((mousePos.X - itemBoundsInList.Left) / itemBoundsInList.Width);
                        break;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Returns the container for an item index, or null while the list's containers are not
        /// fully generated or when the index has none.
        /// </summary>
        private ListBoxItem GetListBoxItem(int index)
        {
            if (_associatedObject.ItemContainerGenerator.Status != System.Windows.Controls.Primitives.GeneratorStatus.ContainersGenerated)
            {
                return null; // do not call ItemContainerGenerator if container is not generated. otherwise it'll break ItemContainerGenerator
            }
            return _associatedObject.ItemContainerGenerator.ContainerFromIndex(index) as ListBoxItem;
        }
    }
}
