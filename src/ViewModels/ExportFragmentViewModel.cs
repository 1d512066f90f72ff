using Pelrenor.PersonalISOGEN.ISOGENControlPanel.Models;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.Properties;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.SharedComponents.Navigation;
using Pelrenor.PersonalISOGEN.ProjectManagerNet.StyleHandling;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows.Input;

namespace Pelrenor.PersonalISOGEN.ISOGENControlPanel.ViewModels {
	[Export]
	internal class ExportFragmentViewModel : BindableBase {
		public string Title { get; private set; }
		public bool AllowPathEdit { get; private set; }
		public string HelpKeyword { get; private set; }

		private readonly ExportGroupsCollection _exportGroups;

		public IReadOnlyCollection<ExportGroup> ExportGroups { get { return _exportGroups; } }

		public void AddExportGroup(string name, ISet<IDisplayable> displayables, bool selected) {
			ExportGroup group = new ExportGroup(name, displayables, this);
			// Group names are the collection key, so adding a second group with the same name
			// throws.
			_exportGroups.Add(group);

			// The setter only runs after the group is in the collection, since it notifies and
			// inspects all groups there.
			if (selected)
				group.Selected = true;
		}

		public class ExportGroup : BindableBase {
			public string Name { get; private set; }
			public ISet<IDisplayable> Displayables { get; private set; }

			public bool? Selected {
				get {
					//Want the default constructor to provide the false value
					if (Owner == null || Owner._selectedDisplayables == null)
						return false;

					// An empty selection reads as unchecked even for a group with no displayables,
					// which IsSubsetOf would otherwise report as checked.
					if (Owner._selectedDisplayables.Count == 0)
						return false;

					if (!Displayables.Overlaps(Owner._selectedDisplayables))
						return false;

					// Checked only when every displayable is selected; some but not all gives
					// null, the indeterminate state.
					if (Displayables.IsSubsetOf(Owner._selectedDisplayables))
						return true;

					return null;
				}
				set {
					//Want the default constructor to provide the false value
					if (Owner == null || Owner._selectedDisplayables == null)
						return;

                    if (value == true)
                    {
                        Owner._selectedDisplayables.UnionWith(Displayables);
                    }
                    else if (value == false)
                    {
                        Owner._selectedDisplayables.ExceptWith(Displayables);
                    }
                    else
                    {
                        //value is null
                        //This is a somewhat crude way to detect an odd selection and therefore the need to deselect the group
                        HashSet<IDisplayable> validSelectedObjects = new HashSet<IDisplayable>(Displayables);
                        // When a group is partly checked, displayables it shares with groups that
                        // still hold some selection are kept, so clearing one group does not
                        // uncheck another group's items.
                        foreach (ExportGroup otherGroup in Owner._exportGroups)
                        {
                            if (otherGroup == this)
                                continue;

                            //If false is detected, skip that group because none of its displayables are selected
                            if (otherGroup.Selected != false)
                            {
                                //Remove its displayables from consideration
                                validSelectedObjects.ExceptWith(otherGroup.Displayables);
                            }
                        }
                        // If every displayable is shared, nothing would change; the whole group is
                        // cleared instead so the click still has an effect.
                        if (validSelectedObjects.Count > 0)
                        {
                            Owner._selectedDisplayables.ExceptWith(validSelectedObjects);
                        }
                        else
                        {
                            Owner._selectedDisplayables.ExceptWith(Displayables);
                        }
                    }

					// Groups can share displayables, so every group's check state may change, not
					// only this one.
					NotifySelectedDisplayablesChanged(Owner._exportGroups);
					Owner.BuildExportItemTree();
				}
			}

			public void NotifySelectedDisplayablesChanged() {
				OnPropertyChanged(() => Selected);
			}

			public static void NotifySelectedDisplayablesChanged(IEnumerable<ExportGroup> groups) {
				foreach (ExportGroup group in groups)
					group.NotifySelectedDisplayablesChanged();
			}

			public ExportFragmentViewModel Owner { get; set; }

			public ExportGroup(string name, ISet<IDisplayable> displayables, ExportFragmentViewModel owner) {
				Name = name;
				Displayables = displayables;
				Owner = owner;
			}
		}

		private class ExportGroupsCollection : KeyedCollection<string, ExportGroup> {
			protected override string GetKeyForItem(ExportGroup item) {
				return item.Name;
			}
		}

		public ObservableCollection<ExportItem> ExportRootItems { get; private set; }

		/// <summary>
		/// Builds a tree of export items from selected displayable objects
		/// </summary>
		private void BuildExportItemTree() {
            // The tree is rebuilt from scratch on every group change, which discards any deletions
            // made in it earlier.
            ExportRootItems.Clear();
            foreach (dynamic d in _selectedDisplayables)
            {
                Stack<dynamic> ancestors = new Stack<dynamic>();

                dynamic node = d;
                // Climbing stops at a Category or at the top; the Category itself is pushed as the
                // outermost ancestor but its own parent is not.
                while (node.Parent != null && node.GetType() != typeof(Category))
                {
                    ancestors.Push(node.Parent);
                    node = node.Parent;
                }

                ObservableCollection<ExportItem> parentExportItems = ExportRootItems;
                ExportItem parentExportItem = null;

                // Ancestors pop outermost first, so the tree is built from the root down.
                while (ancestors.Count > 0)
                {
                    dynamic ancestor = ancestors.Pop();
                    // Ancestor nodes are matched by DisplayName among siblings, so two ancestors
                    // with the same name under one parent share a node.
                    ExportItem existingExportItem = parentExportItems.FirstOrDefault(x => x.DisplayName == ancestor.DisplayName);

                    if (existingExportItem == null)
                    {
                        ExportItem newAncestorItem = new ExportItem
                        {
                            DisplayName = ancestor.DisplayName,
                            ChildItems = new ObservableCollection<ExportItem>(),
                            Parent = parentExportItem,
                            AssociatedItem = ancestor
                        };
                        parentExportItems.Add(newAncestorItem);

                        existingExportItem = newAncestorItem;
                    }

                    if (existingExportItem.ChildItems == null)
                        existingExportItem.ChildItems = new ObservableCollection<ExportItem>();

                    parentExportItems = existingExportItem.ChildItems;
                    parentExportItem = existingExportItem;
                }

                string path = d.PMObject;
                ExportItem exportItem = new ExportItem
                {
                    Parent = parentExportItem,
                    Path = path,
                    DisplayName = d.DisplayName,
                    Value = GetExportItemValue(d)
                };
                exportItem.AssociatedItem = d;
                parentExportItems.Add(exportItem);
            }
        }

		private static string GetExportItemValue(dynamic exportOption) {
			if (exportOption.DisplayableItem.GetType() == typeof(StyleProperty))
			{
				return exportOption.DisplayableItem.Value.ToString();
			}
			if (exportOption.DisplayableItem.GetType() == typeof(StyleCollectionNode))
			{
				return Resources.ExportFragment_TableItemValue;
			}
			if (exportOption.DisplayableItem.GetType() == typeof(ReportDefinition))
			{
				return Resources.ExportFragment_ReportDefItemValue;
			}
			if (exportOption.DisplayableItem.GetType() == typeof(AText))
			{
				return (exportOption.DisplayableItem.Text);

			}
			// Fallback text naming the unhandled type is shown as the value.
			return "TODO : " + exportOption.DisplayableItem.GetType().ToString();
		}

		private readonly ISet<IDisplayable> _selectedDisplayables;

		public ICommand DeleteCommand { get; private set; }

		private void OnDelete(IEnumerable<object> requestedItemsToDelete) {
			HashSet<ExportItem> deletedItems = new HashSet<ExportItem>();
			foreach (ExportItem itemToDelete in requestedItemsToDelete) {
				List<string> propertyTree = new List<string>();
				GetPathsOfItemAndChildren(itemToDelete, propertyTree);

				List<ExportItem> itemsToRemove = new List<ExportItem>();
				// An item without a path cannot be found by path search, so it is added directly;
				// a node with a path is found by the path loop below, together with every other
				// node holding the same path.
				if (String.IsNullOrEmpty(itemToDelete.Path)) //If the item has a null or empty path it is a display item from a user selection: only remove it
				{
					//Identify path group elements to remove using the selected item, not removing data duplicated by others
					itemsToRemove.Add(itemToDelete);
				}
				foreach (string path in propertyTree) {
					//Identify path group elements to remove using the paths of the selected item and all its descendents
					GetAllItemsWithPath(path, ExportRootItems, itemsToRemove);
				}

				//Remove the displayables associated with the path group that can be deleted
				//Proper deleted means: Not keeping more than one item from a path group, in that case take the one closest to the root
				IEnumerable<IDisplayable> itemsToRemoveFromDisplayables = itemsToRemove.Where(x => x.AssociatedItem is IDisplayable).Select(x => x.AssociatedItem as IDisplayable);
				// Removing the associated displayables before touching the tree keeps the group
				// check states consistent with what remains; items whose AssociatedItem is not an
				// IDisplayable, such as ancestor nodes, are filtered out here.
				_selectedDisplayables.ExceptWith(itemsToRemoveFromDisplayables);

				foreach (ExportItem item in itemsToRemove)
				{
					bool hasAncestorInDeleted = false;
					// Walk every ancestor, not just the parent: an item is skipped if any ancestor
					// was already marked, since removing that ancestor from its collection takes
					// the whole branch with it.
					for (ExportItem ancestor = item.Parent; ancestor != null; ancestor = ancestor.Parent)
					{
						if (deletedItems.Contains(ancestor))
						{
							hasAncestorInDeleted = true;
						}
					}

					//Display items from user selection are added as an item with an empty string path: do not delete if its parent is deleted
					if (!hasAncestorInDeleted)
					{
						//Avoid unnecessary items to remove by removing descendents and all ancestors that were not previously processed
						RemoveDescendents(deletedItems, item);
						// Descendants are dropped first so the final removal loop detaches only
						// branch roots and never removes a node from a parent that is itself
						// removed.
						deletedItems.Add(item);
						for (ExportItem ancestor = item.Parent; ancestor != null; ancestor = ancestor.Parent)
						{
							//If all an ancestors children have been removed from deletedItems, then that ancestor is also deleted
							//If any children are not removed, then they don't need to be added, as they are not to be deleted
							if (deletedItems.Intersect(ancestor.ChildItems).Count() == ancestor.ChildItems.Count)
							{
								// Drop the ancestor's descendants from the set so each removed
								// branch is listed once, by its topmost node.
								RemoveDescendents(deletedItems, ancestor);
								deletedItems.Add(ancestor);
							}
						}

					}
				}
			}
			// Removal is deferred until all requested items are processed, because ancestor checks
			// above read Parent and ChildItems of nodes that must still be attached.
			foreach (ExportItem item in deletedItems) {
				if (item.Parent == null) {
					ExportRootItems.Remove(item);
				} else {
					item.Parent.ChildItems.Remove(item);
				}
			}
			// Only the group states are refreshed; the tree is already pruned in place and is not
			// rebuilt.
			ExportGroup.NotifySelectedDisplayablesChanged(_exportGroups);
		}

		private void RemoveDescendents(HashSet<ExportItem> items, ExportItem item) {
			if (item.ChildItems == null)
				return;

			foreach (ExportItem child in item.ChildItems)
			{
				items.Remove(child);
				RemoveDescendents(items, child);
			}
		}

		/// <summary>
		/// Recursively collects a list of a given item's and its descendents' paths, if any, with the item's path as the first entry, followed by its child paths, followed by its childrens' childrens' paths, and so on.
		/// </summary>
		/// <param name="item">The item whose path is to be processed</param>
		/// <param name="paths">The list to collect the paths into</param>
		private void GetPathsOfItemAndChildren(ExportItem item, IList<string> paths) {
			if (!String.IsNullOrEmpty(item.Path)) {
				paths.Add(item.Path);
			}

			if (item.ChildItems == null)
				return;

			foreach (ExportItem child in item.ChildItems) {
				GetPathsOfItemAndChildren(child, paths);
			}
		}

		private void GetAllItemsWithPath(string path, ObservableCollection<ExportItem> searchCollection, IList<ExportItem> foundItems)
		{
			foreach (ExportItem item in searchCollection) {
				if (item.Path == path) {
					foundItems.Add(item);
				}

				if (item.ChildItems != null)
				{
					GetAllItemsWithPath(path, item.ChildItems, foundItems);
				}
			}
		}

		private string _path;
		private readonly Style _style;

		public string Path {
			get { return _path; }
			set {
				// Skipping equal values avoids raising a change notice for no change.
				if (_path == value)
					return;

				_path = value;
				OnPropertyChanged(() => Path);
			}
		}

		public ICommand ExportCommand { get; private set; }
		public bool? ExportSucceeded { get; set; }

		private void OnExport() {
			IList<string> exportPaths = new List<string>();
			GetExportItemPaths(ExportRootItems, exportPaths);
			// ExportSucceeded stays null until the first export, then holds the result of that
			// export.
			ExportSucceeded = _style.ExportStyleFragment(Path, exportPaths);
		}

		private void GetExportItemPaths(ObservableCollection<ExportItem> items, IList<string> paths) {
			if (items == null)
				return;

			foreach (ExportItem item in items) {
				// A path appearing under several branches is exported once; nodes without a path
				// are only grouping and are not exported.
				if (!String.IsNullOrEmpty(item.Path) && !paths.Contains(item.Path))
					paths.Add(item.Path);

				GetExportItemPaths(item.ChildItems, paths);
			}
		}

		public class ExportItem {
			public string DisplayName { get; set; }
			public ExportItem Parent { get; set; }
			public ObservableCollection<ExportItem> ChildItems { get; set; }
			public string Value { get; set; }
			public string Path { get; set; }
			public Object AssociatedItem { get; set; }
		}

		public ExportFragmentViewModel(Style style, string title, string helpKeyword, bool allowPathEdit = true) {
			Title = title;
			HelpKeyword = helpKeyword;
			AllowPathEdit = allowPathEdit;
			ExportRootItems = new ObservableCollection<ExportItem>();
			_selectedDisplayables = new HashSet<IDisplayable>();
			_exportGroups = new ExportGroupsCollection();
			DeleteCommand = new DelegateCommand<IEnumerable<object>>(OnDelete);

			Path = "";
			_style = style;
			ExportCommand = new DelegateCommand(OnExport);
			ExportSucceeded = null;
		}
	}
}
