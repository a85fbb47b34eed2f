/*
 * The body of the worker thread that ProcessableItemCollection starts to scan a folder in the
 * background. The scan queues each file add on the dispatcher of the thread that asked for it, and
 * then queues the done notice behind them, so the notice arrives on that thread once every file
 * found has been added.
 */
using System;
using System.Threading;
using System.Windows.Threading;

namespace mileto
{
    public class AddNewFolderThreadImp
    {
        private Dispatcher _UIDispatcher;
        private ProcessableItemCollection _Collection;
        private string _sRootFolder;
        private bool _bRecursive;

        public AddNewFolderThreadImp(Dispatcher UIDispatcher, ProcessableItemCollection collection, string sRootFolder, bool bRecursive)
        {
            _UIDispatcher = UIDispatcher;
            _Collection = collection;
            _sRootFolder = sRootFolder;
            _bRecursive = bRecursive;
        }

        public void AddNewFolder()
        {
            Thread thread = Thread.CurrentThread;
            try
            {
                _Collection.AddNewFolderFromWorkerThread(_UIDispatcher, _sRootFolder, _bRecursive);
            }
            finally
            {
                _UIDispatcher.BeginInvoke(new Action(() => _Collection.OnWorkerThreadDone(thread, _sRootFolder, _bRecursive)));
            }
        }
    }
}
