/*
 * Creates a folder for the new-folder dialog, or tells which of the dialog's messages says why it
 * can't: a name that is empty or not a valid name, a file or a folder already there, or a failure
 * of the file system.
 */
using System;
using System.IO;

namespace mileto
{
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
