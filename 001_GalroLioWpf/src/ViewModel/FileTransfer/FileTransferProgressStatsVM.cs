/*
 * Bindable statistics for one transfer direction. OnStart resets counters and flags before a run.
 * The owner then feeds DataArrived, AddFile, AddError, TotalBytes, Progress and InProgress, and
 * the derived strings and visibility flags are announced through PropertyChanged. Files and errors
 * are keyed by Guid, so a repeated notice for the same item counts once. CancelCommand marks the
 * run cancelled and then calls the delegate given to the constructor.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Windows.Input;
using GalroLio.CommonHelpers;
using GalroLio.Wpf.Properties;
using TorbeRo.Shared.WPF;

namespace GalroLio.Wpf.ViewModel.FileTransfer
{
    [Obfuscation(Feature = ObfuscationDefines.ObfuscationFeatures.WpfBinding)]
    public class FileTransferProgressStatsVM : INotifyPropertyChanged
    {
        /// <summary>
        /// Fixed at construction; it selects the download or upload wording.
        /// </summary>
        public bool IsDownload { get; private set; }

        public ulong TotalBytes
        {
            get => _totalBytes;
            set
            {
                // Only the derived strings are announced, because nothing needs TotalBytes itself
                // to change in the view.
                if (_totalBytes != value)
                {
                    _totalBytes = value;
                    OnPropertyChanged(nameof(TotalBytesString));
                    OnPropertyChanged(nameof(SuccessResultString));
                }
            }
        }

        /// <summary>
        /// A total of 0 means it is not known yet and is shown as "?".
        /// </summary>
        public string TotalBytesString => string.Format(Properties.Resources.strTotal,
            _totalBytes > 0 ? _totalBytes.FormatDataSize() : "?");

        /// <summary>
        /// Running sum of the lengths passed to AddFile for distinct ids.
        /// </summary>
        private ulong _bytesCompleted;
        private ulong _totalBytes;

        private bool _inProgress;

        public bool InProgress
        {
            get => _inProgress;
            set
            {
                if (_inProgress != value)
                {
                    _inProgress = value;
                    OnPropertyChanged(nameof(InProgress));
                    OnPropertyChanged(nameof(ProgressPanelIsVisible));
                    OnPropertyChanged(nameof(CollectingDataString));
                    OnPropertyChanged(nameof(ResultIsVisible));
                }
            }
        }

        private bool _dataArrived;

        public bool DataArrived
        {
            get => _dataArrived;
            set
            {
                if (_dataArrived != value)
                {
                    _dataArrived = value;
                    OnPropertyChanged(nameof(ProgressPanelIsVisible));
                    OnPropertyChanged(nameof(CollectingDataString));
                    OnPropertyChanged(nameof(ResultIsVisible));
                }
            }
        }

        public bool ProgressPanelIsVisible => InProgress && DataArrived;
        /// <summary>
        /// After a run, the result shows if any data arrived or any error was recorded. A run that
        /// ended with neither stays hidden.
        /// </summary>
        public bool ResultIsVisible => !InProgress && (DataArrived || ErrorsList.Count > 0);

        public string SuccessResultString
        {
            get
            {
                string result;
                if (IsDownload)
                {
                    result = _cancelled ? Resources.strDownloadCanceled : Resources.strDownloadCompleted;
                }
                else
                {
                    result = _cancelled ? Resources.strUploadCanceled : Resources.strUploadCompleted;
                }

                // For example, an uncancelled download of 3 files totalling 5 MB of an unknown
                // total gives the completed text, then strFileTransferResult formatted with 3, the
                // formatted 5 MB, and "?".
                return result + ". " + string.Format(Resources.strFileTransferResult, FilesList.Count,
                    _bytesCompleted.FormatDataSize(), _totalBytes == 0 ? "?" : _totalBytes.FormatDataSize());
            }
        }

        /// <summary>
        /// Null hides the errors link until at least one error exists.
        /// </summary>
        public string ErrorResultString => ErrorsList.Count == 0 ? null : Resources.strShowErrors;

        public string CollectingDataString
        {
            get
            {
                if (!InProgress)
                {
                    return null;
                }

                // Shown only while a run is active, no data has arrived, and no error has been
                // recorded.
                return DataArrived ? null :
                    ErrorsList.Count > 0 ? null : Resources.strFileTransferCollectingData;
            }
        }

        #region Progress

        private int _progress;

        public int Progress
        {
            get => _progress;
            set
            {
                if (_progress != value)
                {
                    _progress = value;
                    OnPropertyChanged(nameof(Progress));
                }
            }
        }

        private string _currentFileName;

        public string CurrentFileName
        {
            get => _currentFileName;
            set
            {
                _currentFileName = value;
                OnPropertyChanged(nameof(CurrentFileName));
            }
        }

        private string _currentFileProgress;

        public string CurrentFileProgress
        {
            get => _currentFileProgress;
            set
            {
                _currentFileProgress = value;
                OnPropertyChanged(nameof(CurrentFileProgress));
            }
        }

        #endregion

        #region Results

        private readonly List<Guid> _filesList = new List<Guid>();

        public List<Guid> FilesList => _filesList;

        /// <summary>
        /// A repeated id is ignored, so its length is not added twice.
        /// </summary>
        public void AddFile(Guid fileId, ulong length)
        {
            if (!_filesList.Contains(fileId))
            {
                _filesList.Add(fileId);
                _bytesCompleted += length;
                OnPropertyChanged(nameof(SuccessResultString));
            }
        }

        private readonly Dictionary<Guid, string> _errorsList = new Dictionary<Guid, string>();

        public Dictionary<Guid, string> ErrorsList => _errorsList;

        public void AddError(Guid fileId, string error)
        {
            // Once Cancelled is set, later errors are dropped and do not appear in the list.
            if (_cancelled)
            {
                return;
            }
            // The errors link changes from null to text only on the first error, so it is
            // announced only when the count reaches 1.
            if (_errorsList.TryAdd(fileId, error) && _errorsList.Count == 1)
            {
                OnPropertyChanged(nameof(ErrorResultString));
            }
        }

        #endregion Results

        public FileTransferProgressStatsVM(bool isDownload, OnCancelCommand onCancelCommandDelegate)
        {
            IsDownload = isDownload;
            CancelCommand = new CustomCommand(o =>
            {
                // The flag is set before the callback runs, so errors reported during cancellation
                // are already suppressed.
                Cancelled = true;
                onCancelCommandDelegate();
            });
        }

        public void OnStart()
        {
            _bytesCompleted = 0;
            TotalBytes = 0;

            CurrentFileName = null;
            CurrentFileProgress = null;
            Progress = 0;

            // Clearing the errors empties the list, so ErrorResultString is announced to hide the
            // errors link.
            _errorsList.Clear();
            OnPropertyChanged(nameof(ErrorResultString));

            _filesList.Clear();
            DataArrived = false;
            // Setting false and then true forces the setter to raise its notifications even when a
            // previous run left InProgress true.
            InProgress = false;
            InProgress = true;
        }

        #region Commands

        public ICommand CancelCommand { get; set; }

        #endregion Commands 
   
        #region Cancel

        private bool _cancelled;

        public bool Cancelled
        {
            get => _cancelled;
            set
            {
                // The setter announces SuccessResultString on every set so the completed or
                // canceled wording updates.
                _cancelled = value;
                OnPropertyChanged(nameof(SuccessResultString));
            }
        }
        #endregion Cancel

        #region INotifyPropertyChanged Implementation

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion INotifyPropertyChanged Implementation

        /// <summary>
        /// Callback type for the cancel action passed to the constructor.
        /// </summary>
        public delegate void OnCancelCommand();
    }
}
