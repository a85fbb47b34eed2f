/*
 * Checks ProcessableItemCollection, the tree of queued files grouped under their folders: adding
 * single files or whole folders, keeping entries ordered, removing them, and the leaf counts it
 * keeps. Find searches the tree depth first by display name and returns the first match or null,
 * because entries sit at different depths.
 */
using System.IO;
using System.Linq;
using System.Windows.Threading;
using mileto;
using Xunit;

namespace mileto.Tests
{
    public class ProcessableItemCollectionTests
    {
        private static ProcessableItem Find(ProcessableItemCollection items, string sDisplayName)
        {
            foreach (ProcessableItem item in items)
            {
                if (item.DisplayName == sDisplayName)
                    return item;
                ProcessableItem found = Find(item.Items, sDisplayName);
                if (found != null)
                    return found;
            }
            return null;
        }

        [Fact]
        public void AddNewFile_BuildsTheFolderTree_CountsFiles_AndSkipsRepeats()
        {
            using (TempFolder temp = new TempFolder())
            {
                AppStatus status = TestSupport.StartedStatus("en-US");
                // The status's own collection is used so that the status's count,
                // NumProcessableFiles, can be checked after the additions.
                ProcessableItemCollection files = status.picProcessableFiles;
                string a = temp.File("a.max", new byte[1]);
                string b = temp.File(Path.Combine("sub", "b.max"), new byte[1]);

                files.AddNewFile(a);
                files.AddNewFile(b);
                // Adding a path that is already present changes nothing, so three calls give two
                // files.
                files.AddNewFile(a);

                Assert.Equal(2u, status.NumProcessableFiles);
                ProcessableItem sub = Find(files, "sub");
                // Each folder node counts the files below it, and sub holds only b.
                Assert.Equal(1u, sub.NumLeafItems);
                // A rooted path's leading separator is counted in, so the folder key is the folder's own path.
                Assert.Equal(Path.Combine(temp.Path, "sub"), sub.FullPath);
                Assert.Equal(b, sub.Items.Single().FullPath);
            }
        }

        [Fact]
        public void Entries_AreKeptInNameOrder()
        {
            using (TempFolder temp = new TempFolder())
            {
                ProcessableItemCollection files = new ProcessableItemCollection();
                files.AddNewFile(temp.File("c.max", new byte[1]));
                files.AddNewFile(temp.File("a.max", new byte[1]));
                files.AddNewFile(temp.File("b.max", new byte[1]));

                // The node for the files' folder is found by the temporary folder's own name.
                ProcessableItem folder = Find(files, Path.GetFileName(temp.Path));
                // Added as c, a, b, the entries are expected in name order a, b, c.
                Assert.Equal(new[] { "a.max", "b.max", "c.max" }, folder.Items.Select(i => i.DisplayName));
            }
        }

        [Fact]
        public void Remove_DropsTheFileAndTheFoldersItEmptied_AndClearEmptiesTheList()
        {
            using (TempFolder temp = new TempFolder())
            {
                ProcessableItemCollection files = new ProcessableItemCollection();
                string a = temp.File("a.max", new byte[1]);
                string b = temp.File(Path.Combine("sub", "deeper", "b.max"), new byte[1]);
                files.AddNewFile(a);
                files.AddNewFile(b);

                // Removing b is expected to drop deeper and sub as well, since it leaves them
                // empty, while a stays.
                files.Remove(b);
                Assert.Equal(1u, files.NumLeafItems);
                Assert.Null(Find(files, "sub"));
                Assert.NotNull(Find(files, "a.max"));

                // A path that was never added is ignored, and the count stays at 1.
                files.Remove(Path.Combine(temp.Path, "not-there.max"));
                Assert.Equal(1u, files.NumLeafItems);

                files.AddNewFile(b);
                // Clear is expected to reset the leaf count as well as the entries.
                files.Clear();
                Assert.Equal(0, files.Count);
                Assert.Equal(0u, files.NumLeafItems);
            }
        }

        [Fact]
        public void AddNewFolder_TakesOnlyMaxFiles_AndSubfoldersOnlyWhenRecursive()
        {
            using (TempFolder temp = new TempFolder())
            {
                temp.File("a.MAX", new byte[1]);
                temp.File("notes.txt", new byte[1]);
                temp.File(Path.Combine("sub", "c.max"), new byte[1]);

                ProcessableItemCollection flat = new ProcessableItemCollection();
                // Without recursion only a.MAX counts: the extension check ignores case, notes.txt
                // is not a .max file, and sub is not entered.
                flat.AddNewFolder(temp.Path, false, false);
                Assert.Equal(1u, flat.NumLeafItems);

                ProcessableItemCollection deep = new ProcessableItemCollection();
                // With recursion sub/c.max is added too, which makes two files.
                deep.AddNewFolder(temp.Path, true, false);
                Assert.Equal(2u, deep.NumLeafItems);
                Assert.NotNull(Find(deep, "c.max"));
                Assert.Null(Find(deep, "notes.txt"));

                // In the background the files arrive on this thread's dispatcher, then the done notice.
                ProcessableItemCollection background = new ProcessableItemCollection();
                DispatcherFrame frame = new DispatcherFrame();
                bool bStarted = false;
                background.WorkerThreadStart += (sender, thread, sRoot, bRecursive) => bStarted = true;
                background.WorkerThreadDone += (sender, thread, sRoot, bRecursive) => frame.Continue = false;
                background.AddNewFolder(temp.Path, true, true);
                // PushFrame runs the queued calls on this thread until the done handler clears
                // frame.Continue. If nothing is queued for ten seconds it throws TimeoutException,
                // so a done notice that never arrives fails the test rather than hanging it.
                Dispatcher.PushFrame(frame);
                Assert.True(bStarted);
                Assert.Equal(2u, background.NumLeafItems);
            }
        }
    }
}
