/*
 * Fills a folder tree: a node's children are its item's subfolders in path order, and until they
 * are read the node shows one temporary node whose text says they are being retrieved.
 */
using System.Collections.Generic;
using System.IO;

namespace mileto
{
    public class ObservableTreePopulator_Folders : ObservableTreePopulator<FileSystemObject>
    {
        private string _sRetrievingText;

        public ObservableTreePopulator_Folders(string sRetrievingText)
        {
            _sRetrievingText = sRetrievingText;
        }

        public override FileSystemObject GetPlaceholder()
        {
            return FileSystemObject.GetTemporaryObject(_sRetrievingText);
        }

        public override IEnumerable<FileSystemObject> GetChildren(FileSystemObject parent)
        {
            List<FileSystemObject> folders = parent.GetFolders();
            folders.Sort();
            return folders;
        }

        public override bool IsChild(FileSystemObject item)
        {
            return !item.IsTemporary && Directory.Exists(item.FullPath);
        }
    }
}
