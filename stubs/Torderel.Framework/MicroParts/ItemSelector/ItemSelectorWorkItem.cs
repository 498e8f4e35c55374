/*
 * Stand-in for the host framework's item selector micro-part: a work item holding a source list and
 * a target list of items (each shown in the columns its list defines) that the user moves between
 * them in its smart part. Every item that enters or leaves the target is reported (TargetChange);
 * every move ends a transaction (EndTransaction).
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Torderel.Framework.EventModel;
using Torderel.Framework.PresentationModel;
using Torderel.Framework.PresentationModel.SmartParts;
using Torderel.Framework.Windows.Controls;

namespace Torderel.Framework.MicroParts.ItemSelector
{
    [Flags]
    public enum ItemSelectorOptions
    {
        None = 0,
        CanChangeTargetItems = 1,
        CanMoveItemsUpAndDown = 2,
        CanSortTargetItems = 4,
        CanShowOnlyAssignedOnDemand = 8,
        ShowGrapeOfGrape = 16,
        CanShrinkGrapePath = 32,
        CanSearch = 64,
        CanMultiSelect = 128,
        CanHide = 256,
        CanExpand = 512,
        CanHideNotUsedRootOnDemand = 1024,
        CanHideComplementSetOnDemand = 2048,
        SourceShowHierarchy = 4096
    }

    public enum ItemSelectorTargetChangeType
    {
        ItemAdded,
        ItemsRemoved
    }

    public enum ItemSelectorTransactionType
    {
        Add,
        Remove
    }

    public class ItemSelectorPresentation
    {
        public string Text { get; set; }

        public string Hint { get; set; }

        public bool Visible { get; set; }
    }

    /// <summary>
    /// An item of a list: its presentation and data; an immutable or not executable item is not moved.
    /// </summary>
    public class HierarchicalCollectionItem
    {
        public HierarchicalCollectionItem(HierarchicalCollection collection)
        {
            this.Collection = collection;
        }

        public HierarchicalCollection Collection { get; }

        public ItemSelectorPresentation Presentation { get; set; }

        public object Data { get; set; }

        public bool Immutable { get; set; }

        public bool Executable { get; set; } = true;

        /// <summary>
        /// The value at the path of properties (e.g. "Data.Name") of the item.
        /// </summary>
        public object GetValue(string path)
        {
            return path.Split('.').Aggregate((object)this, (value, name) => value?.GetType().GetProperty(name).GetValue(value));
        }
    }

    public class HierarchicalColumn
    {
        public string Path { get; set; }

        public string Caption { get; set; }

        public bool Hidden { get; set; }
    }

    /// <summary>
    /// A list of items with the columns it is shown in.
    /// </summary>
    public class HierarchicalCollection : Collection<HierarchicalCollectionItem>
    {
        public List<HierarchicalColumn> Columns { get; } = new List<HierarchicalColumn>();

        /// <summary>
        /// Shows the value at the path of each item's properties (its data's type may be given) under the caption.
        /// </summary>
        public void AddColumn(Type dataType, string path, string caption, bool hidden)
        {
            this.Columns.Add(new HierarchicalColumn { Path = path, Caption = caption, Hidden = hidden });
        }

        /// <summary>
        /// Sorts the items by the column's values; a list without that column stays as it is.
        /// </summary>
        internal void SortBy(int columnIndex)
        {
            if (columnIndex >= this.Columns.Count)
            {
                return;
            }
            var sorted = this.OrderBy(item => Convert.ToString(item.GetValue(this.Columns[columnIndex].Path)), StringComparer.CurrentCultureIgnoreCase).ToList();
            this.Clear();
            sorted.ForEach(this.Add);
        }
    }

    public class ItemSelectorDataProvider
    {
        public HierarchicalCollection SearchItems { get; } = new HierarchicalCollection();

        public HierarchicalCollection SourceItems { get; } = new HierarchicalCollection();

        public HierarchicalCollection TargetItems { get; } = new HierarchicalCollection();
    }

    public class ItemSelectorCollectionChangeEventArgs : EventArgs
    {
        public ItemSelectorCollectionChangeEventArgs(HierarchicalCollectionItem item, ItemSelectorTargetChangeType changeType)
        {
            this.Item = item;
            this.ChangeType = changeType;
        }

        public HierarchicalCollectionItem Item { get; }

        public ItemSelectorTargetChangeType ChangeType { get; }
    }

    /// <summary>
    /// The lists with their headers, their status captions (shown with the number of their items) and
    /// the column each is sorted by at first.
    /// </summary>
    public class ItemSelectorDataItem
    {
        public event EventHandler<ItemSelectorCollectionChangeEventArgs> TargetChange;

        public ItemSelectorDataProvider DataProvider { get; } = new ItemSelectorDataProvider();

        public string SourceHeader { get; set; }

        public string SourceStatus { get; set; }

        public string TargetHeader { get; set; }

        public string TargetStatus { get; set; }

        public int InitialSourceSortIndex { get; set; }

        public int InitialTargetSortIndex { get; set; }

        internal void OnTargetChange(HierarchicalCollectionItem item, ItemSelectorTargetChangeType changeType)
        {
            this.TargetChange?.Invoke(this, new ItemSelectorCollectionChangeEventArgs(item, changeType));
        }
    }

    public interface IItemSelectorWorkItem
    {
        event EventHandler<DataEventArgs<ItemSelectorTransactionType>> EndTransaction;

        ItemSelectorDataItem DataItem { get; }

        ItemSelectorOptions Options { get; set; }

        /// <summary>
        /// The column (path) the search box searches the source items in.
        /// </summary>
        void DefineSearchColumn(string path);

        /// <summary>
        /// Shows the selector's smart part (by its id) in the workspace.
        /// </summary>
        void Run(DeckWorkspace workspace, ItemSelectorOptions options, string smartPartTypeKey);

        /// <summary>
        /// Empties the target.
        /// </summary>
        void RemoveAllItems();

        /// <summary>
        /// Puts the items into the target before the given item (at its end for null), selected or not.
        /// </summary>
        void InsertItems(bool select, HierarchicalCollectionItem before, ReadOnlyCollection<HierarchicalCollectionItem> items);

        void ResortSourceList();

        void ResortTargetList();

        void DoUpdateSourceUserInterface();

        void DoUpdateTargetUserInterface();
    }

    public class ItemSelectorWorkItem : UIWorkItem, IItemSelectorWorkItem
    {
        private ItemSelectorHorizontalGridSmartPart smartPart;

        public event EventHandler<DataEventArgs<ItemSelectorTransactionType>> EndTransaction;

        public ItemSelectorDataItem DataItem { get; } = new ItemSelectorDataItem();

        public ItemSelectorOptions Options { get; set; }

        public string SearchColumn { get; private set; }

        public void DefineSearchColumn(string path)
        {
            this.SearchColumn = path;
        }

        public void Run(DeckWorkspace workspace, ItemSelectorOptions options, string smartPartTypeKey)
        {
            this.Options = options;
            this.smartPart = (ItemSelectorHorizontalGridSmartPart)this.Services.Get<ISmartPartManager>(true).AddNewSmartPart(smartPartTypeKey, smartPartTypeKey, this);
            workspace.Show(this.smartPart);
            this.Run();
        }

        public void RemoveAllItems()
        {
            this.DataItem.DataProvider.TargetItems.Clear();
            this.DoUpdateTargetUserInterface();
        }

        public void InsertItems(bool select, HierarchicalCollectionItem before, ReadOnlyCollection<HierarchicalCollectionItem> items)
        {
            var target = this.DataItem.DataProvider.TargetItems;
            foreach (var item in items)
            {
                target.Insert(before == null ? target.Count : target.IndexOf(before), item);
                this.DataItem.OnTargetChange(item, ItemSelectorTargetChangeType.ItemAdded);
            }
            this.DoUpdateSourceUserInterface();
            this.DoUpdateTargetUserInterface();
            if (select)
            {
                this.smartPart?.Select(items);
            }
        }

        public void ResortSourceList()
        {
            this.DataItem.DataProvider.SourceItems.SortBy(this.DataItem.InitialSourceSortIndex);
            this.DoUpdateSourceUserInterface();
        }

        public void ResortTargetList()
        {
            this.DataItem.DataProvider.TargetItems.SortBy(this.DataItem.InitialTargetSortIndex);
            this.DoUpdateTargetUserInterface();
        }

        public void DoUpdateSourceUserInterface()
        {
            this.smartPart?.ShowSource();
        }

        public void DoUpdateTargetUserInterface()
        {
            this.smartPart?.ShowTarget();
        }

        /// <summary>
        /// Moves the movable items into the target (add) or out of it, as one transaction.
        /// </summary>
        internal void Move(IEnumerable<HierarchicalCollectionItem> items, ItemSelectorTransactionType transaction)
        {
            var target = this.DataItem.DataProvider.TargetItems;
            foreach (var item in items.Where(i => !i.Immutable && i.Executable && target.Contains(i) == (transaction == ItemSelectorTransactionType.Remove)).ToList())
            {
                if (transaction == ItemSelectorTransactionType.Add)
                {
                    target.Add(item);
                }
                else
                {
                    target.Remove(item);
                }
                this.DataItem.OnTargetChange(item, transaction == ItemSelectorTransactionType.Add ? ItemSelectorTargetChangeType.ItemAdded : ItemSelectorTargetChangeType.ItemsRemoved);
            }
            this.DoUpdateSourceUserInterface();
            this.DoUpdateTargetUserInterface();
            this.EndTransaction?.Invoke(this, new DataEventArgs<ItemSelectorTransactionType>(transaction));
        }
    }
}
