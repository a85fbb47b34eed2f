/*
 * Lets the user pick a folder from a file-system tree that fills in its children only when asked,
 * starting at FileSystemObject.Root. The tree and the data context are built in the Loaded
 * handler, so PathToInitiallySelect must be set before the window is shown for the tree to open at
 * that path. Selecting a tree node sets the chosen folder, which the Select button needs before it
 * closes the dialog with a true result. Callers read SelectedFolder after ShowDialog returns.
 */
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;

using WPFLocalization;
using System.Windows.Automation.Peers;
using System.Windows.Threading;

namespace mileto
{
    /// <summary>
    /// Interaction logic for FolderSelectionWindow.xaml
    /// </summary>
    public partial class FolderSelectionWindow : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Null while nothing is selected or after Cancel; SelectedFolder then gives an empty
        /// string.
        /// </summary>
        private FileSystemObject _selectedFolder;
        private LazyPopulatedObservableTreeNode<FileSystemObject> _folders;
        private string _pathToInitiallySelect;

        public string SelectedFolder
        {
            get
            {
                if(_selectedFolder == null)
                    return "";
                return _selectedFolder.FullPath;
            }
        }

        public LazyPopulatedObservableTreeNode<FileSystemObject> Folders
        {
            get { return _folders; }
        }

        public string PathToInitiallySelect
        {
            get
            {
                return _pathToInitiallySelect;
            }
            set
            {
                _pathToInitiallySelect = value;
                if(PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs("PathToInitiallySelect"));
            }
        }

        public FolderSelectionWindow()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            ObservableTreePopulator_Folders populator = new ObservableTreePopulator_Folders(LocalizationManager.ResourceManager.GetString("FolderSelection_Retrieving"));
            _folders = new LazyPopulatedObservableTreeNode<FileSystemObject>(FileSystemObject.Root, populator);

            // Set only after _folders is built, because Folders raises no change notice and
            // bindings must find the tree on their first read.
            DataContext = this;
            _selectedFolder = null;

			if (PathToInitiallySelect != null)
			{
				_folders.ExpandToNode(new FileSystemObject(PathToInitiallySelect));
			}

            // Drops any locally set SizeToContent so the window keeps its size instead of
            // following the tree as nodes are expanded.
            this.ClearValue(SizeToContentProperty);
        }

        /// <summary>
        /// Hides Window.ShowDialog to return a plain bool: true only when DialogResult was set
        /// true, false on Cancel or when the window is closed any other way.
        /// </summary>
        new public bool ShowDialog()
        {
            _selectedFolder = null;
            if(base.ShowDialog() == true)
                return true;
            return false;
        }

        private void TreeView_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            if(e.NewValue != null)
            {
                // Each TreeView item is a tree node, so the folder is taken from its Item.
                _selectedFolder = (e.NewValue as LazyPopulatedObservableTreeNode<FileSystemObject>).Item;

                if(PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs("SelectedFolder"));
            }
            else
            {
                _selectedFolder = null;
            }
        }

        private void btnSelect_Click(object sender, RoutedEventArgs e)
        {
            if(_selectedFolder != null)
            {
                base.DialogResult = true;
                Close();
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            _selectedFolder = null;
            base.DialogResult = false;
            Close();
        }

        /// <summary>
        /// Needs a selected folder to act as parent; the child dialog starts with a localized
        /// default name, and its result is not read here.
        /// </summary>
        private void btnCreateNew_Click(object sender, RoutedEventArgs e)
        {
            if(_selectedFolder != null)
            {
                CreateNewFolderWindow window = new CreateNewFolderWindow();
                window.NewFolderName = LocalizationManager.ResourceManager.GetString("FolderSelection_NewFolder");
                window.ParentFolder = _selectedFolder.FullPath;
                window.ShowDialog();
            }
        }

        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new WindowAutomationPeerEx(this);
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion
    }
}
