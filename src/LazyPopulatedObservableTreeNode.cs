/*
 * A node of a tree that fetches its children only when it is first expanded. Until then it holds
 * one placeholder child from the populator, so that a tree view shows it as expandable. Once
 * filled, the node follows its item's child-changed news to add, drop or rename children; the news
 * may come from any thread and is applied on the thread that built the node when that thread has a
 * synchronization context (the UI thread does). ExpandToNode opens the way down to an item and
 * selects its node.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading;

namespace mileto
{
    /// <summary>
    /// Tells a lazily populated node what its placeholder, its children and its acceptable new
    /// children are.
    /// </summary>
    public abstract class ObservableTreePopulator<T>
    {
        public abstract T GetPlaceholder();

        public abstract IEnumerable<T> GetChildren(T parent);

        /// <summary>
        /// Whether an item reported as created, changed or renamed belongs among the children.
        /// </summary>
        public abstract bool IsChild(T item);
    }

    public class LazyPopulatedObservableTreeNode<T> : INotifyPropertyChanged where T : class, IComparable
    {
        private T _item;
        private ObservableTreePopulator<T> _populator;
        private ObservableCollection<LazyPopulatedObservableTreeNode<T>> _children = new ObservableCollection<LazyPopulatedObservableTreeNode<T>>();
        private SynchronizationContext _context;
        private bool _bPopulated;
        private bool _bExpanded;
        private bool _bSelected;

        /// <summary>
        /// A null populator makes a leaf, as the placeholder itself is.
        /// </summary>
        public LazyPopulatedObservableTreeNode(T item, ObservableTreePopulator<T> populator)
        {
            _item = item;
            _populator = populator;
            _context = SynchronizationContext.Current;
            if (_populator != null)
            {
                _children.Add(new LazyPopulatedObservableTreeNode<T>(_populator.GetPlaceholder(), null));
                INotifyObservableTreeNodeChildChanged notifier = _item as INotifyObservableTreeNodeChildChanged;
                if (notifier != null)
                    notifier.OnChildChanged += new ChildChangedDelegate(Item_OnChildChanged);
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public T Item
        {
            get { return _item; }
        }

        public ObservableCollection<LazyPopulatedObservableTreeNode<T>> Children
        {
            get { return _children; }
        }

        /// <summary>
        /// Expanding the node the first time replaces the placeholder with the real children.
        /// </summary>
        public bool IsExpanded
        {
            get { return _bExpanded; }
            set
            {
                if (_bExpanded == value)
                    return;
                _bExpanded = value;
                if (_bExpanded)
                    Populate();
                OnPropertyChanged("IsExpanded");
            }
        }

        public bool IsSelected
        {
            get { return _bSelected; }
            set
            {
                if (_bSelected == value)
                    return;
                _bSelected = value;
                OnPropertyChanged("IsSelected");
            }
        }

        /// <summary>
        /// Expands every node on the way down to the node of Target, that node included, and selects
        /// it; it is returned, or null when the tree holds no such node. Only children whose item
        /// equals Target or may contain it are searched. A Target equal to this node's item still
        /// expands this node, so a tree opened at its top lists the real children.
        /// </summary>
        public LazyPopulatedObservableTreeNode<T> ExpandToNode(T Target)
        {
            IsExpanded = true;
            if (_item.CompareTo(Target) == 0)
            {
                IsSelected = true;
                return this;
            }
            foreach (LazyPopulatedObservableTreeNode<T> child in new List<LazyPopulatedObservableTreeNode<T>>(_children))
            {
                ISearchableTreeNodeItem searchable = child.Item as ISearchableTreeNodeItem;
                if (child.Item.CompareTo(Target) == 0 || (searchable != null && searchable.MayContainItem(Target)))
                {
                    LazyPopulatedObservableTreeNode<T> found = child.ExpandToNode(Target);
                    if (found != null)
                        return found;
                }
            }
            return null;
        }

        private void Populate()
        {
            if (_bPopulated || _populator == null)
                return;
            _bPopulated = true;
            _children.Clear();
            foreach (T child in _populator.GetChildren(_item))
                _children.Add(new LazyPopulatedObservableTreeNode<T>(child, _populator));
        }

        private void Item_OnChildChanged(ChildChangeEvent ChangeEvent, object ChangedItem, object NewItem)
        {
            if (_context != null)
                _context.Post(delegate { ApplyChildChange(ChangeEvent, ChangedItem as T, NewItem as T); }, null);
            else
                ApplyChildChange(ChangeEvent, ChangedItem as T, NewItem as T);
        }

        /// <summary>
        /// A node not yet filled ignores the news: its children are read fresh when it is expanded.
        /// </summary>
        private void ApplyChildChange(ChildChangeEvent ChangeEvent, T ChangedItem, T NewItem)
        {
            if (!_bPopulated)
                return;
            switch (ChangeEvent)
            {
                case ChildChangeEvent.Deleted:
                    RemoveChild(ChangedItem);
                    break;
                case ChildChangeEvent.Renamed:
                    RemoveChild(ChangedItem);
                    AddChild(NewItem);
                    break;
                default:
                    AddChild(ChangedItem);
                    break;
            }
        }

        private int IndexOfChild(T item)
        {
            for (int i = 0; i < _children.Count; i++)
                if (_children[i].Item.CompareTo(item) == 0)
                    return i;
            return -1;
        }

        private void RemoveChild(T item)
        {
            int i = IndexOfChild(item);
            if (i >= 0)
                _children.RemoveAt(i);
        }

        /// <summary>
        /// Inserts in item order, and only an acceptable item that is not there yet.
        /// </summary>
        private void AddChild(T item)
        {
            if (item == null || IndexOfChild(item) >= 0 || !_populator.IsChild(item))
                return;
            int i = 0;
            while (i < _children.Count && _children[i].Item.CompareTo(item) < 0)
                i++;
            _children.Insert(i, new LazyPopulatedObservableTreeNode<T>(item, _populator));
        }

        private void OnPropertyChanged(string sPropertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(sPropertyName));
        }
    }
}
