/*
 * Models one entry in a tree of items to process: a path, a display name, a collection of child
 * items and a count of the files the entry resolves into. Each item listens to its own Items
 * collection and copies that collection's NumLeafItems whenever children change or the collection
 * reports a new count, so the item's count stays in step with what the collection reports.
 * Collection changes are passed on through the item's own CollectionChanged event, and enumerating
 * an item walks its direct children.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using WPFLocalization;
using System.Collections;
using System.Collections.Specialized;

namespace mileto
{
    public class ProcessableItem : INotifyPropertyChanged, INotifyCollectionChanged, IEnumerable<ProcessableItem>
    {
        #region Fields

        private string _sFullPath;
        private string _sDisplayName;
        private ProcessableItemCollection _Items = new ProcessableItemCollection();
        private UInt32 _uiNumLeafItems;

        #endregion

        #region Constructors
        public ProcessableItem()
        {
            // Hooked at construction, so every item tracks its children from the start.
            Items.CollectionChanged += Items_CollectionChanged;
            Items.PropertyChanged += Items_PropertyChanged;
        }

        private void Items_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // The count is updated before forwarding, so CollectionChanged listeners already see
            // the new value; the sender passed on is the child collection, not this item.
            NumLeafItems = Items.NumLeafItems;

            if(CollectionChanged != null)
                CollectionChanged(sender, e);
        }

        private void Items_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Other property names from the collection are ignored; only a changed count is copied
            // up.
            if(e.PropertyName == "NumLeafItems")
                NumLeafItems = Items.NumLeafItems;
        }
        #endregion

        #region Properties

        public string FullPath
        {
            get { return _sFullPath; }

            // NOTE: I make it so that this isn't a viewable property, so, clients don't need to validate the
            // OutputFolders (if they're creating it at runtime) each time there's a call to this.
            set { _sFullPath = value; }
        }

        public string DisplayName
        {
            get { return _sDisplayName; }
            set
            {
                _sDisplayName = value;
                // A bare drive name such as C: gets a trailing backslash and shows as C:\, while
                // C:\Data is left unchanged. The value must not be null because its Length is
                // read.
                if(_sDisplayName.Length == 2 && _sDisplayName[1] == ':')
                    _sDisplayName += '\\';
                if(PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs("DisplayName"));
            }
        }

        // An item may resolve into one or more actual files to process.  For example:
        // A folder item will resolve into the number of files within it (and its descendants)
        // A file (e.g., a PDF used for processing at the image-level) may resolve into several image files
        // A file to be copy will resolve into one file
        //
        // This value is used to determine visually whether an item is going to resolve into multiple output
        // or not.
        public UInt32 NumLeafItems
        {
            get { return _uiNumLeafItems; }
            // Private, so the count only comes from the Items collection through the handlers
            // above.
            private set
            {
                // Setting the same count again raises no event.
                if(_uiNumLeafItems != value)
                {
                    _uiNumLeafItems = value;
                    if(PropertyChanged != null)
                        PropertyChanged(this, new PropertyChangedEventArgs("NumLeafItems"));
                }
            }
        }

        public ProcessableItemCollection Items
        {
            get { return _Items; }
            private set { _Items = value; }
        }
        #endregion

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region IEnumerable<ProcessableItem> Members

        public IEnumerator<ProcessableItem> GetEnumerator()
        {
            return Items.GetEnumerator();
        }

        #endregion

        #region IEnumerable Members

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return Items.GetEnumerator();
        }
        #endregion

        #region INotifyCollectionChanged Members

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        #endregion

        public override string ToString()
        {
            // Returns null if DisplayName was never set.
            return DisplayName;
        }
    }
}
