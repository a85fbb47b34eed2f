/*
 * Converts every file of the chosen collection to a PDF beside it, through ConvMax2PdfWrapper and
 * with the options held by AppStatus. Each step is written to AppStatus's log in the UI language,
 * converted files are counted in AppStatus.NumConverted, and each converted source is then left,
 * moved to the common folder or deleted as chosen. Run works on the calling thread; Start runs it
 * on a background thread. A cancel request is honoured between files. Progress and Done are raised
 * on the converting thread.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using WPFLocalization;

namespace mileto
{
    public class Converter
    {
        public enum ConvertedFileActions { DontTouch, MoveToCommonFolder, Delete }

        /// <summary>
        /// How long one file may take in the native converter.
        /// </summary>
        public const int ConversionTimeoutMilliseconds = 5 * 60 * 1000;

        public delegate void ProgressEventHandler(object sender, int iCurrent, int iTotal, string sFile);
        /// <summary>
        /// Raised before each file, with its position counted from 1.
        /// </summary>
        public event ProgressEventHandler Progress;
        public event EventHandler Done;

        private AppStatus _status;
        private volatile bool _bCancelRequested;

        public Converter(AppStatus status)
        {
            _status = status;
        }

        public bool CancelRequested
        {
            get { return _bCancelRequested; }
        }

        public void Cancel()
        {
            if (_bCancelRequested)
                return;
            _bCancelRequested = true;
            Log(LocalizationManager.ResourceManager.GetString("LogMessage_ConvertCancelled"));
        }

        public Thread Start()
        {
            Thread thread = new Thread(Run);
            thread.IsBackground = true;
            thread.CurrentUICulture = Thread.CurrentThread.CurrentUICulture;
            thread.Start();
            return thread;
        }

        public void Run()
        {
            List<string> files = new List<string>();
            CollectFiles(_status.picProcessableFiles, files);
            _status.NumConverted = 0;
            for (int i = 0; i < files.Count && !_bCancelRequested; i++)
            {
                if (Progress != null)
                    Progress(this, i + 1, files.Count, files[i]);
                ConvertFile(files[i]);
            }
            Log(LocalizationManager.ResourceManager.GetString("LogMessage_ConversionDone"));
            if (Done != null)
                Done(this, EventArgs.Empty);
        }

        /// <summary>
        /// The files are the entries without children, in the order the collection shows them.
        /// </summary>
        private static void CollectFiles(ProcessableItemCollection items, List<string> files)
        {
            foreach (ProcessableItem item in items)
            {
                if (item.Items.Count == 0)
                    files.Add(item.FullPath);
                else
                    CollectFiles(item.Items, files);
            }
        }

        private void ConvertFile(string sFile)
        {
            Log(String.Format(LocalizationManager.ResourceManager.GetString("LogMessage_ConvertingFile"), sFile));
            try
            {
                ConvMax2PdfWrapper.CONVMAX2PDF_RESULT result = ConvMax2PdfWrapper.ConvertMaxToPdf(
                    sFile, Path.ChangeExtension(sFile, ".pdf"),
                    _status.bUseMRC, _status.bUseOCR, (ConvMax2PdfWrapper.CONVMAX2PDF_OCRLANGUAGE)_status.OCRLanguage_Code,
                    _status.bCopyAnnotations, _status.MAXLocale_Code, ConversionTimeoutMilliseconds);
                if (result == ConvMax2PdfWrapper.CONVMAX2PDF_RESULT.CONVMAX2PDF_ERROR_TIMEOUT)
                {
                    Log(LocalizationManager.ResourceManager.GetString("LogMessage_ConvertFailedTimedOut"));
                    return;
                }
                if (result != ConvMax2PdfWrapper.CONVMAX2PDF_RESULT.CONVMAX2PDF_OK)
                {
                    Log(LocalizationManager.ResourceManager.GetString("LogMessage_ConvertFailed") + " (" + result + ")");
                    return;
                }
                Log(LocalizationManager.ResourceManager.GetString("LogMessage_ConvertSucceeded"));
                _status.NumConverted = _status.NumConverted + 1;
                switch (_status.ActionWithConvertedFiles_Code)
                {
                    case ConvertedFileActions.MoveToCommonFolder:
                        string sTarget = Path.Combine(_status.FolderForConvertedFiles, Path.GetFileName(sFile));
                        File.Move(sFile, sTarget);
                        Log(LocalizationManager.ResourceManager.GetString("LogMessage_FileMovedTo") + " " + sTarget);
                        break;
                    case ConvertedFileActions.Delete:
                        File.Delete(sFile);
                        break;
                }
            }
            catch (Exception e)
            {
                Log(LocalizationManager.ResourceManager.GetString("LogMessage_UnexpectedError") + ": " + e.Message);
            }
        }

        private void Log(string sMessage)
        {
            lock (_status)
            {
                _status.LogMessages = _status.LogMessages + sMessage + Environment.NewLine;
            }
        }
    }
}
