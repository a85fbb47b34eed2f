/*
 * Asks for the name of a new folder under ParentFolder and creates it when the user confirms. A
 * name that can't be used is refused with a message from the resources and the dialog stays open.
 * The folder tree learns of the new folder from the file system itself.
 */
using System;
using System.IO;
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

    public static class NewFolderCreator
    {
        /// <summary>
        /// Creates the folder and returns null, or returns the resource key, less its _Message or
        /// _Title ending, of the reason it was not created.
        /// </summary>
        public static string Create(string sParentFolder, string sNewFolderName)
        {
            string sName = sNewFolderName == null ? "" : sNewFolderName.Trim();
            if (sName.Length == 0 || sName.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0 || sName == "." || sName == "..")
                return "CreateNewFolder_Message_OtherError";
            string sPath = Path.Combine(sParentFolder, sName);
            if (File.Exists(sPath))
                return "CreateNewFolder_Message_FileExists";
            if (Directory.Exists(sPath))
                return "CreateNewFolder_Message_FolderExists";
            try
            {
                Directory.CreateDirectory(sPath);
            }
            catch (Exception)
            {
                return "CreateNewFolder_Message_OtherError";
            }
            return null;
        }
    }
}
