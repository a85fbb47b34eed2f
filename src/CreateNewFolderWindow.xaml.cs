/*
 * Asks for the name of a new folder under ParentFolder and creates it when the user confirms. A
 * name that can't be used is refused with a message from the resources and the dialog stays open.
 * The folder tree learns of the new folder from the file system itself.
 */
using System.Windows;
using WPFLocalization;

namespace mileto
{
    public partial class CreateNewFolderWindow : Window
    {
        public CreateNewFolderWindow()
        {
            InitializeComponent();
            NewFolderName = LocalizationManager.ResourceManager.GetString("CreateNewFolder_NewFolderName");
        }

        public string NewFolderName
        {
            get { return tbNewFolderName.Text; }
            set { tbNewFolderName.Text = value; }
        }

        public string ParentFolder
        {
            get { return tbParentFolder.Text; }
            set { tbParentFolder.Text = value; }
        }

        private void btnCreate_Click(object sender, RoutedEventArgs e)
        {
            string sMessage = NewFolderCreator.Create(ParentFolder, NewFolderName);
            if (sMessage != null)
            {
                MessageBox.Show(this, LocalizationManager.ResourceManager.GetString(sMessage + "_Message"),
                    LocalizationManager.ResourceManager.GetString(sMessage + "_Title"), MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            DialogResult = true;
            Close();
        }
    }
}
