/*
 * The wizard: welcome, choosing the files to convert, the options, the summary before converting,
 * the conversion with its progress and log, and the results. Every text comes from the resources.
 * The options are read from and written back to AppStatus, whose fields can't be bound, as the user
 * moves between pages; the summary is rebound each time it is shown, since AppStatus does not
 * notify changes of those values. Folder scans and the conversion run on worker threads, and what
 * they report is brought back to the UI thread here.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using WPFLocalization;

namespace mileto
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// These numbers are both page indexes and positions in _pages and _pageDescriptions, so
        /// their order matters: Back and Next step by one, and ShowPage sets the buttons by
        /// comparing against them, for example iPage &lt; PageConversion.
        /// </summary>
        private const int PageWelcome = 0, PageFileSelection = 1, PageOptions = 2, PagePreConversion = 3, PageConversion = 4, PageResults = 5;

        private AppStatus _status;
        /// <summary>
        /// Kept in the same order as the page constants, so _pages[PageOptions] is pageOptions.
        /// </summary>
        private FrameworkElement[] _pages;
        /// <summary>
        /// Parallel to _pages and holding resource keys; the welcome page's null entry gives it an
        /// empty description.
        /// </summary>
        private string[] _pageDescriptions;
        /// <summary>
        /// Starts at 0, which is PageWelcome, so the first ShowPage call does not store options.
        /// </summary>
        private int _iPage;
        /// <summary>
        /// Goes up when a folder scan starts and down when it reports done. While it is above zero,
        /// adding and removing entries is blocked and Convert is refused.
        /// </summary>
        private int _iRunningFileAdditions;
        /// <summary>
        /// Holds a value only while a conversion runs; converter_Done sets it back to null.
        /// </summary>
        private Converter _converter;

        public MainWindow(AppStatus status)
        {
            InitializeComponent();
            _status = status;
            _pages = new FrameworkElement[] { pageWelcome, pageFileSelection, pageOptions, pagePreConversion, pageConversion, pageResults };
            _pageDescriptions = new string[] { null, "PageFileSelection_Description", "PageOptions_Description", "PagePreConversion_Description", "PageConversion_Description", "PageResults_Description" };

            tvFiles.ItemsSource = _status.picProcessableFiles;
            tbNumFiles.DataContext = _status.picProcessableFiles;
            // A folder scan runs on its own thread; these handlers keep _iRunningFileAdditions and
            // the buttons in step with it.
            _status.picProcessableFiles.WorkerThreadStart += picProcessableFiles_WorkerThreadStart;
            _status.picProcessableFiles.WorkerThreadDone += picProcessableFiles_WorkerThreadDone;
            btnAddPaperPortDesktops.IsEnabled = _status.IsPaperPortProFound();

            cmbOCRLanguage.ItemsSource = _status.lAvailableOCRLanguages;
            cmbAnnotationLanguage.ItemsSource = _status.lAvailableMAXLocales;
            cmbActionWithConvertedFiles.ItemsSource = _status.lAvailableConvertedFileActions;
            tbFolderForConvertedFiles.DataContext = _status;
            tbConversionLog.DataContext = _status;
            tbResultsLog.DataContext = _status;

            // _iPage is already PageWelcome here, so this only sets up the controls and buttons
            // for the first page.
            ShowPage(PageWelcome);
        }

        private static string GetString(string sKey)
        {
            return LocalizationManager.ResourceManager.GetString(sKey);
        }

        private void ShowMessage(string sKey, MessageBoxImage image)
        {
            MessageBox.Show(this, GetString(sKey + "_Message"), GetString(sKey + "_Title"), MessageBoxButton.OK, image);
        }

        private void ShowPage(int iPage)
        {
            // This check comes before _iPage changes, so leaving the options page by Back or Next
            // always saves what the user set.
            if (_iPage == PageOptions)
                StoreOptions();
            _iPage = iPage;
            for (int i = 0; i < _pages.Length; i++)
                _pages[i].Visibility = i == iPage ? Visibility.Visible : Visibility.Collapsed;

            string sDescription = _pageDescriptions[iPage] == null ? "" : GetString(_pageDescriptions[iPage]);
            // This page's description is a format string, and the file count fills its
            // placeholder.
            if (iPage == PageConversion)
                sDescription = String.Format(sDescription, _status.NumProcessableFiles);
            tbPageDescription.Text = sDescription;

            if (iPage == PageOptions)
                LoadOptions();
            if (iPage == PagePreConversion)
            {
                // Setting DataContext to the object it already holds would not refresh anything.
                // Clearing it first makes the bindings read AppStatus's current values again.
                gridSummary.DataContext = null;
                gridSummary.DataContext = _status;
            }
            if (iPage == PageResults)
                tbResult.Text = GetString("PageResults_SuccessfullyConverted") + _status.NumConverted + GetString("PageConversion_XOfY") + _status.NumProcessableFiles;

            // Back works only on pages 1 to 3, so the conversion and results pages can't be left
            // that way. Next shows on pages 0 to 2, Convert on page 3, Finish on page 5, and
            // Cancel on every page but the results.
            btnPrev.IsEnabled = iPage > PageWelcome && iPage < PageConversion;
            btnNext.Visibility = iPage < PagePreConversion ? Visibility.Visible : Visibility.Collapsed;
            btnConvert.Visibility = iPage == PagePreConversion ? Visibility.Visible : Visibility.Collapsed;
            btnFinish.Visibility = iPage == PageResults ? Visibility.Visible : Visibility.Collapsed;
            btnCancel.Visibility = iPage < PageResults ? Visibility.Visible : Visibility.Collapsed;
            // btnCancel_Click turns this off during a conversion, and this turns it back on for
            // the next page.
            btnCancel.IsEnabled = true;
        }

        private void LoadOptions()
        {
            cbUseMRC.IsChecked = _status.bUseMRC;
            cbUseOCR.IsChecked = _status.bUseOCR;
            cbCopyAnnotations.IsChecked = _status.bCopyAnnotations;
            // The indexes pick entries from the lists set as ItemsSource in the constructor.
            cmbOCRLanguage.SelectedIndex = _status.iOCRLanguageIndex;
            cmbAnnotationLanguage.SelectedIndex = _status.iMAXLocaleIndex;
            cmbActionWithConvertedFiles.SelectedIndex = _status.iActionWithConvertedFilesIndex;
        }

        private void StoreOptions()
        {
            _status.bUseMRC = cbUseMRC.IsChecked == true;
            _status.bUseOCR = cbUseOCR.IsChecked == true;
            _status.bCopyAnnotations = cbCopyAnnotations.IsChecked == true;
            // An empty selection gives -1; Math.Max turns it into the first entry.
            _status.iOCRLanguageIndex = Math.Max(0, cmbOCRLanguage.SelectedIndex);
            _status.iMAXLocaleIndex = Math.Max(0, cmbAnnotationLanguage.SelectedIndex);
            _status.iActionWithConvertedFilesIndex = Math.Max(0, cmbActionWithConvertedFiles.SelectedIndex);
        }

        #region Navigation

        private void btnPrev_Click(object sender, RoutedEventArgs e)
        {
            ShowPage(_iPage - 1);
        }

        private void btnNext_Click(object sender, RoutedEventArgs e)
        {
            // Next is refused only when the list is empty and no scan is running. While a scan
            // runs the user may go on, and Convert checks again before starting.
            if (_iPage == PageFileSelection && _status.NumProcessableFiles == 0 && _iRunningFileAdditions == 0)
            {
                ShowMessage("MainWindow_Message_NoFilesSelected", MessageBoxImage.Information);
                return;
            }
            ShowPage(_iPage + 1);
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // During a conversion Cancel asks the converter to stop after the current file instead
            // of closing. The button is disabled so the request is made once, and the page changes
            // only when converter_Done fires.
            if (_iPage == PageConversion)
            {
                if (_converter != null)
                    _converter.Cancel();
                btnCancel.IsEnabled = false;
                return;
            }
            Close();
        }

        private void btnFinish_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // This blocks closing from the title bar too while files are being converted.
            if (_iPage == PageConversion)
            {
                ShowMessage("MainWindow_Message_ConversionInProgress", MessageBoxImage.Warning);
                e.Cancel = true;
            }
        }

        #endregion

        #region Choosing the files

        private void btnAddFiles_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.Title = GetString("FileSelectionDialog_Title");
            dialog.Filter = GetString("FileSelectionDialog_FileTypeFilter");
            dialog.Multiselect = true;
            // Each chosen file is added on the UI thread as soon as the dialog closes.
            if (dialog.ShowDialog(this) == true)
                foreach (string sFile in dialog.FileNames)
                    _status.picProcessableFiles.AddNewFile(sFile);
        }

        private void btnAddFolder_Click(object sender, RoutedEventArgs e)
        {
            OpenFolderDialog dialog = new OpenFolderDialog();
            if (dialog.ShowDialog(this) == true)
                _status.picProcessableFiles.AddNewFolder(dialog.FolderName, true, true);
        }

        /// <summary>
        /// The PaperPort desktops are the folders under "My PaperPort Documents" in the Documents
        /// folder; a missing folder adds nothing.
        /// </summary>
        private void btnAddPaperPortDesktops_Click(object sender, RoutedEventArgs e)
        {
            // SpecialFolder.Personal gives the user's Documents folder.
            string sDesktops = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "My PaperPort Documents");
            _status.picProcessableFiles.AddNewFolder(sDesktops, true, true);
        }

        private void btnRemoveSelected_Click(object sender, RoutedEventArgs e)
        {
            // With nothing selected, or with a selection that is not a ProcessableItem, nothing is
            // removed.
            ProcessableItem item = tvFiles.SelectedItem as ProcessableItem;
            if (item != null)
                _status.picProcessableFiles.Remove(item.FullPath);
        }

        private void btnRemoveAll_Click(object sender, RoutedEventArgs e)
        {
            _status.picProcessableFiles.Clear();
        }

        private void picProcessableFiles_WorkerThreadStart(object sender, Thread thread, string sRoot, bool bRecursive)
        {
            // A background thread does not keep the process alive once the window has closed.
            thread.IsBackground = true;
            _iRunningFileAdditions++;
            UpdateFileAdditionState();
        }

        private void picProcessableFiles_WorkerThreadDone(object sender, Thread thread, string sRoot, bool bRecursive)
        {
            _iRunningFileAdditions--;
            UpdateFileAdditionState();
        }

        private void UpdateFileAdditionState()
        {
            // Any running scan disables every add and remove button. The PaperPort button also
            // needs the PaperPort install to be found, as in the constructor.
            bool bIdle = _iRunningFileAdditions == 0;
            tbPopulating.Visibility = bIdle ? Visibility.Collapsed : Visibility.Visible;
            btnAddFiles.IsEnabled = bIdle;
            btnAddFolder.IsEnabled = bIdle;
            btnAddPaperPortDesktops.IsEnabled = bIdle && _status.IsPaperPortProFound();
            btnRemoveSelected.IsEnabled = bIdle;
            btnRemoveAll.IsEnabled = bIdle;
        }

        #endregion

        #region Options

        private void cmbActionWithConvertedFiles_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Each entry's Tag holds its ConvertedFileActions value. The folder controls are
            // enabled only for MoveToCommonFolder, and they are disabled when nothing is selected.
            TaggedString action = cmbActionWithConvertedFiles.SelectedItem as TaggedString;
            bool bMove = action != null && (Converter.ConvertedFileActions)action.Tag == Converter.ConvertedFileActions.MoveToCommonFolder;
            tbFolderForConvertedFiles.IsEnabled = bMove;
            btnSelectFolder.IsEnabled = bMove;
        }

        private void btnSelectFolder_Click(object sender, RoutedEventArgs e)
        {
            FolderSelectionWindow window = new FolderSelectionWindow();
            window.Owner = this;
            window.PathToInitiallySelect = _status.FolderForConvertedFiles;
            // If the dialog is cancelled, the stored folder stays as it was.
            if (window.ShowDialog())
                _status.FolderForConvertedFiles = window.SelectedFolder;
        }

        #endregion

        #region Conversion and results

        private void btnConvert_Click(object sender, RoutedEventArgs e)
        {
            // The checks run in order: a running scan first, then an empty list. The target folder
            // is created before any file is converted, so a folder that can't be created stops the
            // run early; CreateDirectory does nothing if the folder already exists.
            if (_iRunningFileAdditions > 0)
            {
                ShowMessage("MainWindow_Message_FileAdditionInProgress", MessageBoxImage.Information);
                return;
            }
            if (_status.NumProcessableFiles == 0)
            {
                ShowMessage("MainWindow_Message_NoFilesSelected", MessageBoxImage.Information);
                return;
            }
            if (_status.ActionWithConvertedFiles_Code == Converter.ConvertedFileActions.MoveToCommonFolder)
            {
                try
                {
                    Directory.CreateDirectory(_status.FolderForConvertedFiles);
                }
                catch (Exception)
                {
                    ShowMessage("MainWindow_Message_CouldNotCreateFolder", MessageBoxImage.Error);
                    return;
                }
            }

            // The log and progress bar are cleared, so a second run starts fresh.
            _status.LogMessages = "";
            pbConversion.Value = 0;
            pbConversion.Maximum = _status.NumProcessableFiles;
            // The conversion page is shown before the converter starts, so Window_Closing already
            // refuses to close.
            ShowPage(PageConversion);
            _converter = new Converter(_status);
            // The handlers are attached before Start, so no Progress or Done event is missed.
            _converter.Progress += converter_Progress;
            _converter.Done += converter_Done;
            _converter.Start();
        }

        private void converter_Progress(object sender, int iCurrent, int iTotal, string sFile)
        {
            // Progress is raised on the converter's thread, so the control updates are queued on
            // the UI thread. BeginInvoke does not make the converter wait.
            Dispatcher.BeginInvoke(new Action(delegate
            {
                tbConvertingFile.Text = String.Format(GetString("PageConversion_ConvertingFile"), Path.GetFileName(sFile));
                tbXOfY.Text = iCurrent + GetString("PageConversion_XOfY") + iTotal;
                pbConversion.Maximum = iTotal;
                // The bar counts files already finished: while file 3 of 5 is converting, it shows
                // 2.
                pbConversion.Value = iCurrent - 1;
            }));
        }

        private void converter_Done(object sender, EventArgs e)
        {
            Dispatcher.BeginInvoke(new Action(delegate
            {
                // ShowPage(PageResults) reads NumConverted, which the converter has finished
                // updating by the time Done is raised.
                _converter = null;
                ShowPage(PageResults);
            }));
        }

        private void LogTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Always scrolls the conversion log to its end, whichever log box raised the event, so
            // the newest line stays in view.
            tbConversionLog.ScrollToEnd();
        }

        private void btnSaveLog_Click(object sender, RoutedEventArgs e)
        {
            SaveFileDialog dialog = new SaveFileDialog();
            dialog.Title = GetString("SaveLogDialog_Title");
            dialog.Filter = GetString("SaveLogDialog_FileTypeFilter");
            dialog.DefaultExt = GetString("SaveLogDialog_DefaultLogFileExtension");
            dialog.FileName = GetString("SaveLogDialog_DefaultLogFileName");
            // Writes the whole log text in one call, replacing a file that already has that name.
            if (dialog.ShowDialog(this) == true)
                File.WriteAllText(dialog.FileName, _status.LogMessages);
        }

        #endregion
    }
}
