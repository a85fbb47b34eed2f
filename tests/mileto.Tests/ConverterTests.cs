/*
 * Runs Converter over small image files written into a temporary folder. It checks the PDFs that
 * are written, the counts and log lines left in AppStatus, and what becomes of each source file
 * under the three converted-file actions. StatusWith prepares a started status with one action and
 * an output folder, then queues the given files. Each test then calls Run on the test thread, or
 * calls Start and waits for the Done event.
 */
using System;
using System.IO;
using System.Text;
using System.Threading;
using mileto;
using Xunit;

namespace mileto.Tests
{
    public class ConverterTests
    {
        private static AppStatus StatusWith(TempFolder temp, Converter.ConvertedFileActions action, params string[] files)
        {
            AppStatus status = TestSupport.StartedStatus("en-US");
            // The action is chosen by list position: the index of the entry whose tag is the
            // wanted ConvertedFileActions value.
            status.iActionWithConvertedFilesIndex = status.lAvailableConvertedFileActions.FindIndex(t => (Converter.ConvertedFileActions)t.Tag == action);
            status.FolderForConvertedFiles = temp.Folder("Output");
            foreach (string file in files)
                status.picProcessableFiles.AddNewFile(file);
            return status;
        }

        private static int Count(string sText, string sPart)
        {
            // Counts non-overlapping occurrences by how far the text shrinks once every occurrence
            // is removed. For example, "ab-ab" and "ab" give (5 - 1) / 2 = 2.
            return (sText.Length - sText.Replace(sPart, "").Length) / sPart.Length;
        }

        [Fact]
        public void Start_ConvertsEveryFileToAPdfBesideIt_InTheBackground()
        {
            using (TempFolder temp = new TempFolder())
            {
                string a = temp.File("a.max", TestSupport.Png(3, 2));
                string b = temp.File(Path.Combine("sub", "b.max"), TestSupport.Png(5, 4));
                AppStatus status = StatusWith(temp, Converter.ConvertedFileActions.DontTouch, a, b);
                status.bUseOCR = true;
                Converter converter = new Converter(status);
                int iProgressCalls = 0;
                // Each file is expected to raise one Progress event, and every event reports a
                // total of two files.
                converter.Progress += delegate (object sender, int iCurrent, int iTotal, string sFile) { iProgressCalls++; Assert.Equal(2, iTotal); };
                ManualResetEventSlim done = new ManualResetEventSlim();
                converter.Done += delegate { done.Set(); };

                converter.Start();

                // The test waits at most 30 seconds for Done, so a conversion that never finishes
                // fails the test instead of hanging it.
                Assert.True(done.Wait(TimeSpan.FromSeconds(30)));
                Assert.Equal(2u, status.NumConverted);
                Assert.Equal(2, iProgressCalls);
                string pdf = Encoding.ASCII.GetString(File.ReadAllBytes(Path.Combine(temp.Path, "sub", "b.pdf")));
                Assert.StartsWith("%PDF-", pdf);
                // The 5 by 4 image is expected in the PDF's image dictionary in the form ReadPng
                // writes it, /Width 5 /Height 4.
                Assert.Contains("/Width 5 /Height 4", pdf);
                Assert.EndsWith("%%EOF\n", pdf);
                Assert.True(File.Exists(Path.Combine(temp.Path, "a.pdf")));
                // Under DontTouch the source file stays where it was.
                Assert.True(File.Exists(a));
                Assert.Equal(2, Count(status.LogMessages, "Successfully converted."));
                Assert.Contains("Converting " + a + " to PDF...", status.LogMessages);
                Assert.EndsWith("Conversion completed." + Environment.NewLine, status.LogMessages);
            }
        }

        [Fact]
        public void ConvertedSources_AreMovedToTheCommonFolder_OrDeleted()
        {
            using (TempFolder temp = new TempFolder())
            {
                string moved = temp.File("moved.max", TestSupport.Png(1, 1));
                AppStatus moving = StatusWith(temp, Converter.ConvertedFileActions.MoveToCommonFolder, moved);
                // MoveToCommonFolder puts the source into the output folder under its own name and
                // logs the new path.
                new Converter(moving).Run();
                Assert.False(File.Exists(moved));
                Assert.True(File.Exists(Path.Combine(temp.Path, "Output", "moved.max")));
                Assert.Contains("File moved to " + Path.Combine(temp.Path, "Output", "moved.max"), moving.LogMessages);

                string deleted = temp.File("deleted.max", TestSupport.Png(1, 1));
                AppStatus deleting = StatusWith(temp, Converter.ConvertedFileActions.Delete, deleted);
                new Converter(deleting).Run();
                Assert.False(File.Exists(deleted));
                Assert.True(File.Exists(Path.Combine(temp.Path, "deleted.pdf")));
            }
        }

        [Fact]
        public void FailedFiles_AreLoggedNotCountedAndLeftInPlace()
        {
            using (TempFolder temp = new TempFolder())
            {
                // These twelve ASCII bytes start with neither the JPEG bytes ReadJpeg checks for
                // nor the PNG signature ReadPng needs, and they are shorter than ReadPng's 33-byte
                // minimum, so they cannot be read as an image.
                string unreadable = temp.File("text.max", Encoding.ASCII.GetBytes("not an image"));
                string missing = temp.File("gone.max", TestSupport.Png(1, 1));
                AppStatus status = StatusWith(temp, Converter.ConvertedFileActions.MoveToCommonFolder, unreadable, missing);
                // The file is deleted after being queued, so the conversion meets a path that no
                // longer exists.
                File.Delete(missing);

                new Converter(status).Run();

                Assert.Equal(0u, status.NumConverted);
                Assert.Equal(2, Count(status.LogMessages, "Error - Conversion Failed."));
                // A failed file is not moved, even under MoveToCommonFolder, and no PDF is left
                // for it.
                Assert.True(File.Exists(unreadable));
                Assert.False(File.Exists(Path.Combine(temp.Path, "text.pdf")));
            }
        }

        [Fact]
        public void Cancel_StopsBeforeTheNextFile()
        {
            using (TempFolder temp = new TempFolder())
            {
                string a = temp.File("a.max", TestSupport.Png(1, 1));
                string b = temp.File("b.max", TestSupport.Png(1, 1));
                AppStatus status = StatusWith(temp, Converter.ConvertedFileActions.DontTouch, a, b);
                Converter converter = new Converter(status);
                // The first Progress event asks to cancel. The second file is expected never to
                // start, so cancellation takes effect between files, and the log still ends with
                // the completion line.
                converter.Progress += delegate { converter.Cancel(); };

                converter.Run();

                Assert.Equal(1u, status.NumConverted);
                Assert.True(File.Exists(Path.Combine(temp.Path, "a.pdf")));
                Assert.False(File.Exists(Path.Combine(temp.Path, "b.pdf")));
                Assert.Contains("Cancel request acknowledged.", status.LogMessages);
                Assert.EndsWith("Conversion completed." + Environment.NewLine, status.LogMessages);
            }
        }
    }
}
