/*
 * Exercises the folder tree: FileSystemObject, which wraps one path and lists its subfolders and
 * files, and LazyPopulatedObservableTreeNode, which fills its children through
 * ObservableTreePopulator_Folders only once expanded and then follows changes on disk. It also
 * checks the message keys that NewFolderCreator returns. Every test works inside its own
 * TempFolder, so the folders it creates start empty.
 */
using System.IO;
using System.Linq;
using mileto;
using Xunit;

namespace mileto.Tests
{
    public class FolderTreeTests
    {
        private static LazyPopulatedObservableTreeNode<FileSystemObject> Node(string sPath)
        {
            // Each node gets a folders-only populator whose placeholder text is "Retrieving..";
            // the tests look for that text to tell that a node's children are not loaded yet.
            return new LazyPopulatedObservableTreeNode<FileSystemObject>(new FileSystemObject(sPath), new ObservableTreePopulator_Folders("Retrieving.."));
        }

        [Fact]
        public void FileSystemObject_MayContainOnlyPathsBelowAFolder_AndComparesByPath()
        {
            using (TempFolder temp = new TempFolder())
            {
                FileSystemObject photos = new FileSystemObject(temp.Folder("Photos"));
                FileSystemObject file = new FileSystemObject(temp.File(Path.Combine("Photos", "a.jpg"), new byte[1]));

                Assert.True(photos.MayContainItem(new FileSystemObject(Path.Combine(temp.Path, "Photos", "2010", "b.jpg"))));
                Assert.True(photos.MayContainItem(file));
                // PhotosOld shares the text prefix of Photos but is a sibling folder, so
                // containment goes by whole path segments, not by string prefix.
                Assert.False(photos.MayContainItem(new FileSystemObject(Path.Combine(temp.Path, "PhotosOld", "b.jpg"))));
                // A folder does not contain its own parent, a file contains nothing, and any
                // object that is not a FileSystemObject is refused.
                Assert.False(photos.MayContainItem(new FileSystemObject(temp.Path)));
                Assert.False(file.MayContainItem(photos));
                Assert.False(photos.MayContainItem("not a node"));

                Assert.Equal(0, photos.CompareTo(new FileSystemObject(photos.FullPath)));
                // The folder's path is expected to sort before the path of a file inside it.
                Assert.True(photos.CompareTo(file) < 0);
                // An object that is not a FileSystemObject compares as -1 rather than throwing.
                Assert.Equal(-1, photos.CompareTo("not a node"));
            }
        }

        [Fact]
        public void FileSystemObject_ListsFoldersAndFilesApart_AndATemporaryNodeListsNothing()
        {
            using (TempFolder temp = new TempFolder())
            {
                temp.Folder("b");
                temp.Folder("a");
                temp.File("f.max", new byte[1]);
                FileSystemObject folder = new FileSystemObject(temp.Path);

                // The order of GetFolders is not relied on here, so the names are sorted before
                // comparing. The file shows up only in GetFiles.
                Assert.Equal(new[] { "a", "b" }, folder.GetFolders().Select(f => f.DisplayName).OrderBy(n => n));
                Assert.Equal(new[] { "f.max" }, folder.GetFiles().Select(f => f.DisplayName));
                // A folder that does not exist lists no subfolders rather than failing.
                Assert.Empty(new FileSystemObject(Path.Combine(temp.Path, "missing")).GetFolders());

                FileSystemObject placeholder = FileSystemObject.GetTemporaryObject("Retrieving..");
                Assert.True(placeholder.IsTemporary);
                Assert.Empty(placeholder.GetFolders());
                Assert.Empty(placeholder.GetFiles());
            }
        }

        [Fact]
        public void TreeNode_ShowsAPlaceholderUntilExpanded_ThenItsSubfoldersInOrder()
        {
            using (TempFolder temp = new TempFolder())
            {
                temp.Folder("b");
                temp.Folder("a");
                temp.File("f.max", new byte[1]);
                LazyPopulatedObservableTreeNode<FileSystemObject> node = Node(temp.Path);

                // Before expansion the node holds a single temporary child that carries the
                // placeholder text.
                Assert.Equal("Retrieving..", node.Children.Single().Item.DisplayName);
                Assert.True(node.Children.Single().Item.IsTemporary);

                // Expanding replaces the placeholder with the subfolders sorted by name, so b and
                // a become a, b. The file is left out, and each new child starts with its own
                // placeholder.
                node.IsExpanded = true;
                Assert.Equal(new[] { "a", "b" }, node.Children.Select(c => c.Item.DisplayName));
                Assert.Equal("Retrieving..", node.Children[0].Children.Single().Item.DisplayName);
            }
        }

        [Fact]
        public void ExpandToNode_OpensTheWayFromTheRootAndSelectsTheFolder()
        {
            using (TempFolder temp = new TempFolder())
            {
                string target = temp.Folder(Path.Combine("x", "y", "z"));
                temp.Folder(Path.Combine("x", "other"));
                LazyPopulatedObservableTreeNode<FileSystemObject> root =
                    new LazyPopulatedObservableTreeNode<FileSystemObject>(FileSystemObject.Root, new ObservableTreePopulator_Folders("Retrieving.."));

                // ExpandToNode is expected to open the nodes from the root down through x and y
                // and return the node for z, marked as selected.
                LazyPopulatedObservableTreeNode<FileSystemObject> found = root.ExpandToNode(new FileSystemObject(target));

                Assert.NotNull(found);
                Assert.Equal(target, found.Item.FullPath);
                Assert.True(found.IsSelected);
                Assert.True(root.IsExpanded);
                // A target that does not exist yields null.
                Assert.Null(Node(temp.Path).ExpandToNode(new FileSystemObject(Path.Combine(temp.Path, "x", "missing"))));

                LazyPopulatedObservableTreeNode<FileSystemObject> top = Node("");
                // Asked for its own item, a node returns itself, selected, with its children
                // loaded and no placeholder left among them.
                Assert.Same(top, top.ExpandToNode(new FileSystemObject("")));
                Assert.True(top.IsSelected);
                Assert.NotEmpty(top.Children);
                Assert.DoesNotContain(top.Children, c => c.Item.IsTemporary);
            }
        }

        [Fact]
        public void ExpandedTreeNode_FollowsFoldersCreatedRenamedAndDeleted()
        {
            using (TempFolder temp = new TempFolder())
            {
                LazyPopulatedObservableTreeNode<FileSystemObject> node = Node(temp.Path);
                node.IsExpanded = true;
                Assert.Empty(node.Children);

                Directory.CreateDirectory(Path.Combine(temp.Path, "new"));
                temp.File("file.max", new byte[1]);
                // The expanded node's children are expected to catch up with the disk only after a
                // while, so each check goes through TestSupport.Eventually. Only the new folder
                // appears, not the new file.
                Assert.True(TestSupport.Eventually(() => node.Children.Count == 1 && node.Children[0].Item.DisplayName == "new"));

                Directory.Move(Path.Combine(temp.Path, "new"), Path.Combine(temp.Path, "renamed"));
                // A rename shows up as the old child replaced by one carrying the new name.
                Assert.True(TestSupport.Eventually(() => node.Children.Count == 1 && node.Children[0].Item.DisplayName == "renamed"));

                Directory.Delete(Path.Combine(temp.Path, "renamed"));
                Assert.True(TestSupport.Eventually(() => node.Children.Count == 0));
                Assert.DoesNotContain(node.Children, c => c.Item.DisplayName == "file.max");
            }
        }

        [Fact]
        public void NewFolder_IsCreatedUnderTheParent_OrRefusedWithTheMatchingMessage()
        {
            using (TempFolder temp = new TempFolder())
            {
                // Create returns null on success and otherwise the name of a resource string,
                // chosen by the cause of the failure.
                Assert.Null(NewFolderCreator.Create(temp.Path, "New Folder"));
                Assert.True(Directory.Exists(Path.Combine(temp.Path, "New Folder")));

                Assert.Equal("CreateNewFolder_Message_FolderExists", NewFolderCreator.Create(temp.Path, "New Folder"));
                temp.File("taken", new byte[1]);
                Assert.Equal("CreateNewFolder_Message_FileExists", NewFolderCreator.Create(temp.Path, "taken"));
                // A blank name and a name holding a directory separator both get the general error
                // key.
                Assert.Equal("CreateNewFolder_Message_OtherError", NewFolderCreator.Create(temp.Path, "  "));
                Assert.Equal("CreateNewFolder_Message_OtherError", NewFolderCreator.Create(temp.Path, "a" + Path.DirectorySeparatorChar + "b"));
            }
        }
    }
}
