/*
 * Keeps one level of a tree of files: each entry is either a file or a folder whose own Items
 * collection holds the next level down. A path is made absolute and split into components. The
 * first component picks or creates an entry at this level, and the rest of the path recurses into
 * that entry's child collection. Removal walks the same way and drops folders left empty. Every
 * change to Items recomputes the file count and is forwarded as CollectionChanged. Background
 * scans post each file add back to the dispatcher captured when the scan began.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;

namespace mileto
{
    public class ProcessableItemCollection : INotifyPropertyChanged, INotifyCollectionChanged, IEnumerable<ProcessableItem>
    {
        /// <summary>
        /// Lets AddNewFile be queued on the UI dispatcher from the worker thread.
        /// </summary>
        private delegate void AddNewFileDelegate(string sPath);

        /// <summary>
        /// Re-sorted by DisplayName after every insert, so the entries stay in name order.
        /// </summary>
        protected SortableObservableCollection<ProcessableItem> _Items = new SortableObservableCollection<ProcessableItem>();

        public ProcessableItemCollection()
        {
            // Hooks only the list created by the field initializer, so every add or remove
            // recounts the files and is passed on to listeners.
            Items.CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(Items_CollectionChanged);
        }

        public event PropertyChangedEventHandler PropertyChanged;
        public event NotifyCollectionChangedEventHandler CollectionChanged;

        public SortableObservableCollection<ProcessableItem> Items
        {
            get
            {
                return _Items;
            }
            private set
            {
                _Items = value;
                if (PropertyChanged != null)
                    PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("Items[]"));
            }
        }

        /// <summary>
        /// Number of direct entries at this level, folders included; NumLeafItems is the number of
        /// files.
        /// </summary>
        public int Count
        {
            get
            {
                return Items.Count;
            }
        }

        /// <summary>
        /// sPath is the part of the path still to be placed at this level, and sFullPath is the
        /// whole absolute path. After any leading separators, sPath must start with its first
        /// component followed by one separator. Example: "C:\a\b.max" gives the folder key "C:\"
        /// at the top level, then "C:\a" one level down, then a file entry "b.max" keyed by the
        /// full path.
        /// </summary>
        private void AddNewFileWithFullPath(string sPath, string sFullPath)
        {
            char[] separator = { System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar };
            string[] components = sPath.Split(separator, System.StringSplitOptions.RemoveEmptyEntries);
            // Leading separators, as in a "\\server\share" path, are skipped by the split, so the
            // cut positions below count them in.
            int iLeadingSeparators = sPath.Length - sPath.TrimStart(separator).Length;
            // A single remaining component is the file itself.
            if (components.Length == 1)
            {
                ProcessableItem file = null;
                // Files are matched by full path, so adding the same file twice leaves one entry.
                foreach (ProcessableItem item in Items)
                {
                    if (item.FullPath == sFullPath)
                    {
                        file = item;
                        break;
                    }
                }
                if (file == null)
                {
                    file = new ProcessableItem();
                    file.DisplayName = sPath;
                    file.FullPath = sFullPath;
                    file.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(SubItem_PropertyChanged);
                    Items.Add(file);
                    Items.Sort(x => x.DisplayName, ListSortDirection.Ascending);
                }
            }
            else
            {
                // Cuts the full path just after this component. For "C:\a\b.max" at the top level
                // this is 10 - (10 - 0 - 2) = 2 characters, giving "C:".
                string sDirPath = sFullPath.Substring(0, sFullPath.Length - (sPath.Length - iLeadingSeparators - components[0].Length));
                // A bare drive such as "C:" gets a backslash so the folder key reads as the drive
                // root.
                if (sDirPath.Length == 2 && sDirPath[1] == ':')
                    sDirPath = sDirPath + '\\';
                ProcessableItem dir = null;
                foreach (ProcessableItem item in Items)
                {
                    if (item.FullPath == sDirPath)
                    {
                        dir = item;
                        break;
                    }
                }
                if (dir == null)
                {
                    dir = new ProcessableItem();
                    dir.DisplayName = components[0];
                    dir.FullPath = sDirPath;
                    dir.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(SubItem_PropertyChanged);
                    Items.Add(dir);
                    Items.Sort(x => x.DisplayName, ListSortDirection.Ascending);
                }
                // Drops the first component and its separator, for example "C:\a\b.max" becomes
                // "a\b.max".
                dir.Items.AddNewFileWithFullPath(sPath.Substring(iLeadingSeparators + components[0].Length + 1), sFullPath);
            }
        }

        public void AddNewFile(string sPath)
        {
            // Relative paths are resolved against the current directory. At the top level the full
            // path is both the remaining path and the key.
            string sFullPath = System.IO.Path.GetFullPath(sPath);
            AddNewFileWithFullPath(sFullPath, sFullPath);
        }

        public delegate void NotifyWorkerThreadStartEventHandler(object sender, System.Threading.Thread thread, string sRoot, bool bRecursive);
        /// <summary>
        /// Raised on the calling thread before the worker starts, so handlers see the thread before
        /// it can finish.
        /// </summary>
        public event NotifyWorkerThreadStartEventHandler WorkerThreadStart;

        public delegate void NotifyWorkerThreadDoneEventHandler(object sender, System.Threading.Thread thread, string sRoot, bool bRecursive);
        /// <summary>
        /// Raised only through OnWorkerThreadDone; nothing in this class calls that method itself.
        /// </summary>
        public event NotifyWorkerThreadDoneEventHandler WorkerThreadDone;

        public void AddNewFolder(string sRootFolder, bool bRecursive, bool bInBackground)
        {
            if (!bInBackground)
            {
                AddNewFolder(sRootFolder, bRecursive);
                return;
            }
            // Captures the calling thread's dispatcher, so every queued add runs on the thread
            // that asked for the scan.
            AddNewFolderThreadImp imp = new AddNewFolderThreadImp(System.Windows.Threading.Dispatcher.CurrentDispatcher, this, sRootFolder, bRecursive);
            System.Threading.Thread thread = new System.Threading.Thread(imp.AddNewFolder);
            if (WorkerThreadStart != null)
                WorkerThreadStart(this, thread, sRootFolder, bRecursive);
            thread.Start();
        }

        /// <summary>
        /// Runs synchronously and takes only ".max" files, compared case-insensitively. A folder's
        /// files are added before its subfolders are scanned. Errors from GetFiles or
        /// GetDirectories reach the caller.
        /// </summary>
        public void AddNewFolder(string sRootFolder, bool bRecursive)
        {
            string[] files = System.IO.Directory.GetFiles(sRootFolder);
            foreach (string file in files)
                if (String.Compare(System.IO.Path.GetExtension(file), ".max", true) == 0)
                    AddNewFile(System.IO.Path.GetFullPath(file));
            if (bRecursive)
            {
                string[] dirs = System.IO.Directory.GetDirectories(sRootFolder);
                foreach (string dir in dirs)
                    this.AddNewFolder(dir, bRecursive);
            }
        }

        /// <summary>
        /// Runs on the worker thread and never touches Items directly. Each match is queued with
        /// BeginInvoke, so the tree changes on the dispatcher thread in the order the files were
        /// found. A folder that cannot be listed is treated as empty and the scan goes on.
        /// </summary>
        public void AddNewFolderFromWorkerThread(System.Windows.Threading.Dispatcher UIDispatcher, string sRootFolder, bool bRecursive)
        {
            string[] files = null;
            try
            {
                files = System.IO.Directory.GetFiles(sRootFolder);
            }
            catch (Exception)
            {
                files = new string[0];
            }
            // BeginInvoke does not wait, so this scan can end before the queued adds have run.
            foreach (string file in files)
                if (String.Compare(System.IO.Path.GetExtension(file), ".max", true) == 0)
                    UIDispatcher.BeginInvoke(new AddNewFileDelegate(AddNewFile), System.IO.Path.GetFullPath(file));
            if (bRecursive)
            {
                string[] dirs = null;
                try
                {
                    dirs = System.IO.Directory.GetDirectories(sRootFolder);
                }
                catch (Exception)
                {
                    dirs = new string[0];
                }
                foreach (string dir in dirs)
                    this.AddNewFolderFromWorkerThread(UIDispatcher, dir, bRecursive);
            }
        }

        /// <summary>
        /// Fires WorkerThreadDone on whatever thread calls this method.
        /// </summary>
        public void OnWorkerThreadDone(System.Threading.Thread thread, string sRoot, bool bRecursive)
        {
            if (WorkerThreadDone != null)
                WorkerThreadDone(this, thread, sRoot, bRecursive);
        }

        /// <summary>
        /// Takes entries off the front one at a time, unhooking each one's handler. Removing the
        /// same method on the same target matches the earlier subscription. Each RemoveAt raises
        /// CollectionChanged and a recount.
        /// </summary>
        public void Clear()
        {
            while (Items.Count > 0)
            {
                ProcessableItem item = Items[0];
                item.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(SubItem_PropertyChanged);
                Items.RemoveAt(0);
            }
        }

        /// <summary>
        /// Walks the same path steps as AddNewFileWithFullPath; a path that is not in the tree
        /// changes nothing.
        /// </summary>
        private void RemoveItemWithFullPath(string sPath, string sFullPath)
        {
            char[] separator = { System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar };
            string[] components = sPath.Split(separator, System.StringSplitOptions.RemoveEmptyEntries);
            int iLeadingSeparators = sPath.Length - sPath.TrimStart(separator).Length;
            if (components.Length == 1)
            {
                foreach (ProcessableItem item in Items)
                    if (item.FullPath == sFullPath)
                    {
                        // The break just after Remove is needed, because continuing a foreach over
                        // a changed collection throws.
                        item.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(SubItem_PropertyChanged);
                        Items.Remove(item);
                        break;
                    }
            }
            else
            {
                string sDirPath = sFullPath.Substring(0, sFullPath.Length - (sPath.Length - iLeadingSeparators - components[0].Length));
                if (sDirPath.Length == 2 && sDirPath[1] == ':')
                    sDirPath = sDirPath + '\\';
                foreach (ProcessableItem item in Items)
                    if (item.FullPath == sDirPath)
                    {
                        item.Items.RemoveItemWithFullPath(sPath.Substring(iLeadingSeparators + components[0].Length + 1), sFullPath);
                        // A folder emptied by the removal is dropped too, and this repeats one
                        // level up as each call returns.
                        if (item.Items.Count == 0)
                        {
                            item.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(SubItem_PropertyChanged);
                            Items.Remove(item);
                        }
                        break;
                    }
            }
        }

        public void Remove(string sPath)
        {
            string sFullPath = System.IO.Path.GetFullPath(sPath);
            this.RemoveItemWithFullPath(sFullPath, sFullPath);
        }

        /// <summary>
        /// An entry with no leaves counts as one file, otherwise its own total is added. Example:
        /// one file plus a folder holding 3 files gives 4.
        /// </summary>
        private void RecalculateNumLeafItems()
        {
            uint count = 0;
            foreach (ProcessableItem item in Items)
            {
                if (item.NumLeafItems == 0)
                    ++count;
                else
                    count += item.NumLeafItems;
            }
            NumLeafItems = count;
        }

        private uint _uiNumLeafItems;
        public uint NumLeafItems
        {
            get
            {
                return _uiNumLeafItems;
            }
            private set
            {
                // Reports only real changes, so parent levels recount only when a child's total
                // moves.
                if (_uiNumLeafItems != value)
                {
                    _uiNumLeafItems = value;
                    if (PropertyChanged != null)
                        PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("NumLeafItems"));
                }
            }
        }

        private void SubItem_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only a child's NumLeafItems change affects this level's total; other property
            // changes are ignored.
            if (e.PropertyName == "NumLeafItems")
                RecalculateNumLeafItems();
        }

        private void Items_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Recounts before forwarding, so CollectionChanged listeners already see the new
            // NumLeafItems.
            RecalculateNumLeafItems();
            if (CollectionChanged != null)
                CollectionChanged(this, e);
        }

        /// <summary>
        /// Yields direct entries only; a folder's files are reached through that entry's Items.
        /// </summary>
        public IEnumerator<ProcessableItem> GetEnumerator()
        {
            return Items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return Items.GetEnumerator();
        }
    }
}
