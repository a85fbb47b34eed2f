/*
 * Models one file system entry as a node of a browsable tree: the root node lists logical drives,
 * folder nodes list their subfolders and files, and temporary nodes act as placeholders until real
 * children are fetched. Each folder node owns a FileSystemWatcher on its path. The watcher
 * callbacks turn disk changes into OnChildChanged events that carry freshly built nodes, so a tree
 * can update itself. MayContainItem lets a tree search descend only into branches whose path is a
 * prefix of the target's path, and CompareTo orders nodes by full path.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace mileto
{
    //FileSystemObject represents an item in the file system.
    //It may be a file or a folder.
    //If a folder, it may represent a folder that exists physically
    //or it may be a root dummy node (whose parent is yet not a root)
    //or it may be a "temporary" node
    //It does create a "notification" source for whichever node requests
    //that notifications be sent in case there are changes to the corresponding 
    //directory in the file system.
    public class FileSystemObject : INotifyObservableTreeNodeChildChanged, ISearchableTreeNodeItem, IComparable
    {
        //Represents the dummy node at the root of the hierarchy.
        //For convenience, we now return a new instance instead of 
        //a shared copy
        public static FileSystemObject Root
        {
            get
            {
                // Every call builds a new instance, so two Root values are different objects,
                // though CompareTo treats them as equal because both have an empty FullPath.
                return new FileSystemObject();
            }
        }

        //Returns an instance of a "temporary" node to be used to find out
        //if a node for a directory has child nodes. The "temporary" node can
        //remain in the collection representing the child nodes and does not have
        //to be immediately removed after the actual node is populated. However, it 
        //shouldn't be visible to UI as a valid node and any attempts to expand it, etc.
        //should be thwarted.
        public static FileSystemObject GetTemporaryObject(string DisplayName)
        {
            // The node keeps the empty path and false folder flag from the root constructor, so
            // MayContainItem returns false for it and GetFolders and GetFiles return empty lists
            // without touching the disk.
            return new FileSystemObject(true, DisplayName);
        }

        //Constructor for an actual item in the file system
        public FileSystemObject(string FullPath) : this()
        {
            // FullPath must not be null, because its Length is read first; an empty string leaves
            // the node in the root state set by the chained constructor.
            bool isDrive = false;

            if (FullPath.Length > 0)
            {
                _isRoot = false;
                //normalize path - e.g. from d:\temp to D:\temp, or from a/../b to b
                _fullPath = System.IO.Path.GetFullPath(FullPath);

                try
                {
                    // A drive root such as "C:\" equals its own path root, so it is taken as a
                    // folder without reading attributes; "C:\Photos" has root "C:\", so its
                    // attributes are read instead.
                    if (_fullPath == System.IO.Path.GetPathRoot(_fullPath))
                    {
                        _isFolder = true;
                        isDrive = true;
                    }
                    else
                        _isFolder = ((System.IO.File.GetAttributes(_fullPath) & System.IO.FileAttributes.Directory)
                        == System.IO.FileAttributes.Directory);
                }
                catch (Exception)
                {
                    // A path that no longer exists or can't be read makes GetAttributes throw, so
                    // such a node, for example one built for a deleted entry, counts as a file and
                    // gets no watcher.
                    _isFolder = false;
                }
                if (!_isFolder)
                {
                    _displayName = System.IO.Path.GetFileName(_fullPath);
                }
                else
                {
                    // A drive shows its full path because GetFileName of "C:\" is empty.
                    if (isDrive)
                        _displayName = _fullPath;
                    else
                        _displayName = System.IO.Path.GetFileName(_fullPath);
                    //For a folder, create a file system watch for changes
                    try
                    {
                        // No SynchronizingObject is set, so the watcher raises its events on a
                        // thread-pool thread and OnChildChanged handlers run off the UI thread.
                        _fileSystemWatcher = new System.IO.FileSystemWatcher(_fullPath);
                        _fileSystemWatcher.Changed += new FileSystemEventHandler(OnChildChangedNotification);
                        _fileSystemWatcher.Created += new FileSystemEventHandler(OnChildCreatedNotification);
                        _fileSystemWatcher.Deleted += new FileSystemEventHandler(OnChildDeletedNotification);
                        _fileSystemWatcher.Renamed += new RenamedEventHandler(OnChildRenamedNotification);
                        _fileSystemWatcher.EnableRaisingEvents = true;
                    }
                    catch (Exception)
                    {
                        //if watch can't be created, just ignore
                    }
                }
            }
        }

        private FileSystemObject(bool IsTemporary, string DisplayName)
            : this()
        {
            _isTemporary = IsTemporary;
            _displayName = DisplayName;
            _isRoot = false;
            _fileSystemWatcher = null;
        }

        //Constructor for root node
        private FileSystemObject()
        {
            _isRoot = true;
            _isTemporary = false;
            _fullPath = "";
            _displayName = "";
            _fileSystemWatcher = null;
            _isFolder = false;
        }

        //Gets displayed node's name (for a drive node, this is its full path)
        public string DisplayName { get { return _displayName; } }

        //gets node's full path
        public string FullPath { get { return _fullPath; } }

        //True - if root node ("My Computer", if running in Windows Explorer)
        public bool IsRoot { get { return _isRoot; } }

        //True - if "temporary" node (see GetTemporaryObject, above)
        public bool IsTemporary { get { return _isTemporary; } }

        public override string ToString()
        {
            return DisplayName;
        }


        //Gets a list of this node's child folders
        //(existing, root node returns drives, other nodes should 
        //return subdirectories
        public List<FileSystemObject> GetFolders()
        {
            List<FileSystemObject> items = new List<FileSystemObject>();
            // Temporary nodes return an empty list, so expanding a placeholder never touches the
            // disk.
            if (!_isTemporary)
            {
                try
                {
                    if (_isRoot)
                    {
                        string[] drives = System.IO.Directory.GetLogicalDrives();
                        foreach (string aDrive in drives)
                        {
                            items.Add(new FileSystemObject(aDrive));
                        }

                    }
                    else
                    {
                        // An exception from listing, such as access denied, is thrown before any
                        // node is added, so the caller gets an empty list.
                        string[] dirs = System.IO.Directory.GetDirectories(_fullPath);
                        foreach (string aDir in dirs)
                        {
                            items.Add(new FileSystemObject(aDir));
                        }
                    }
                }
                catch (Exception)
                {
                    //fail silently
                }

            }
            return items;
        }
        //Returns child files (always empty for root node) 
        public List<FileSystemObject> GetFiles()
        {
            List<FileSystemObject> items = new List<FileSystemObject>();
            if (!_isTemporary)
            {
                try
                {
                    // For the root node the path is empty, so this call throws and the caught
                    // exception leaves the list empty, which is how root returns no files.
                    string[] files = System.IO.Directory.GetFiles(_fullPath);
                    foreach (string aFile in files)
                    {
                        items.Add(new FileSystemObject(aFile));
                    }
                }
                catch (Exception)
                {
                    //fail silently
                }
            }
            return items;
        }


        #region private members and callbacks

        private void OnChildRenamedNotification(
                object sender,
                RenamedEventArgs e)
        {
            // Each notification builds new nodes for the affected paths, so a created subfolder
            // gets its own watcher, while a deleted or renamed-away path no longer exists and
            // becomes a file node with no watcher.
            // Read once, so a handler removed on another thread meanwhile can't leave it null.
            ChildChangedDelegate onChildChanged = this.OnChildChanged;
            if (onChildChanged != null)
            {
                // Only renames pass a second node, the new name; the other three events pass null
                // in its place.
                onChildChanged(
                    ChildChangeEvent.Renamed,
                    new FileSystemObject(e.OldFullPath),
                    new FileSystemObject(e.FullPath));
            }
        }

        private void OnChildDeletedNotification(
                object sender,
                FileSystemEventArgs e)
        {
            ChildChangedDelegate onChildChanged = this.OnChildChanged;
            if (onChildChanged != null)
            {
                onChildChanged(
                    ChildChangeEvent.Deleted,
                    new FileSystemObject(e.FullPath),
                    null);
            }
        }

        private void OnChildCreatedNotification(
                object sender,
                FileSystemEventArgs e)
        {
            ChildChangedDelegate onChildChanged = this.OnChildChanged;
            if (onChildChanged != null)
            {
                onChildChanged(
                    ChildChangeEvent.Created,
                    new FileSystemObject(e.FullPath),
                    null);
            }
        }

        private void OnChildChangedNotification(
                object sender,
                FileSystemEventArgs e)
        {
            ChildChangedDelegate onChildChanged = this.OnChildChanged;
            if (onChildChanged != null)
            {
                onChildChanged(
                    ChildChangeEvent.Changed,
                    new FileSystemObject(e.FullPath),
                    null);
            }
        }

        public int CompareTo(object obj)
        {
            if (obj is FileSystemObject)
            {
                // Uses the current culture's rules, so the order can differ from a plain
                // character-code comparison; letter case is ignored, as in Windows paths.
                return string.Compare(FullPath, (obj as FileSystemObject).FullPath, StringComparison.CurrentCultureIgnoreCase);
            }
            else
                return -1;//shouldn't happen
        }

        private bool _isRoot;
        private bool _isFolder; //is node a folder (not root and not a file)
        private string _fullPath;
        private string _displayName;
        private bool _isTemporary;
        #endregion

        #region INotifyObservableTreeNodeChildChanged Members

        /// <summary>
        /// Null for files, the root, temporary nodes and folders whose watcher couldn't be created.
        /// </summary>
        private System.IO.FileSystemWatcher _fileSystemWatcher;

        public event ChildChangedDelegate OnChildChanged;

        #endregion

        #region ISearchableTreeNodeItem Members

        public bool MayContainItem(object SubItem)
        {
            if (SubItem is FileSystemObject)
            {
                // Files, the root node and temporary nodes all have _isFolder false, so none of
                // them can contain anything.
                if (!_isFolder)
                    return false;
                string myFullPath = FullPath;
                // Appending the separator keeps "C:\Photos" from matching "C:\PhotosOld"; with
                // "C:\Photos\" as the prefix, "C:\Photos\2010\a.jpg" matches. A drive path like
                // "C:\" already ends with the separator.
                if (!myFullPath.EndsWith(new string(System.IO.Path.DirectorySeparatorChar, 1)))
                    myFullPath = myFullPath + System.IO.Path.DirectorySeparatorChar;
                string possibleParentOrSame = (SubItem as FileSystemObject).FullPath;
                // The prefix test ignores letter case, as Windows paths do, and a non-drive folder
                // does not match its own path, since that path lacks the trailing separator.
                return possibleParentOrSame.StartsWith(myFullPath, StringComparison.OrdinalIgnoreCase);
            }
            return false;
        }
        #endregion
    }
}
