using Synotec.Common;
using Synotec.Mobile.Abstraction;
using Synotec.Mobile.Main;
using Synotec.Mobile.Models;
using Synotec.Common.ServiceModel.Mobile;
using Synotec.Mobile.UI;
using TorriTia.Core;
using TorriTia.Core.Model;
using TorriTia.Core.Model.Data;
using TorriTia.Core.Model.DataTypes;
using System;
using System.ComponentModel;
using System.IO;

namespace Synotec.Mobile.Presenters.FormWidgets
{
    /// <summary>
    /// Base for fields whose answer is a file. BinaryData holds the file name relative to
    /// FileBasePath (the entry's folder), or null.
    /// </summary>
    public abstract class BinaryWidgetPR<V> : FormWidgetPresenter<V>, IBinaryWidgetPR, IGetsExternalData, IFileSourcePR
        where V : BinaryVWidget, new()
    {
        public override void Initialise()
        {
            base.Initialise();
            // A file picked for this question (EF_FILE_SELECTED) becomes its answer; its file is
            // fetched through this widget.
            AppConfig.StateChanged += HandleAppState;
            AppConfig.RegisterDownloader(Reference, Download);
            AppConfig.Navigation.OnRelease(this, () =>
            {
                AppConfig.StateChanged -= HandleAppState;
                AppConfig.UnregisterDownloader(Reference);
            });
            UpdateBinaryUI();
        }

        /// <summary>
        /// The widget's frame and its clear button (hidden on read-only fields), before the
        /// widget adds its own controls.
        /// </summary>
        protected override void InitialiseView()
        {
            base.InitialiseView();
            _v.BinaryReference = new BinaryReference(Element);
            _v.ClearBtn = new VButton { Text = AppStrings.Current?.ClearAnswer, Tapped = v => ClearAnswer() };
            _v.ClearBtn.Visible = !_v.ReadOnly && CanClear && BinaryData != null;
            _v.Children.Add(_v.ClearBtn);
        }
        protected override bool CanClear { get => true; }
        public bool IsWaitingForData { get; set; }
        /// <summary> If true (default), remove the source file once the copy is made. This saves space because the data is copied into application. </summary>
        public bool DeleteSourceFile { get; protected set; } = true;
        /// <summary>
        /// Zero disables the size check.
        /// </summary>
        public int MaxFileSizeMB { get; protected set; } = 0;
        /// <summary>
        /// The entry's folder, where the form's files are kept.
        /// </summary>
        public string FileBasePath { get => Parent.ActiveEntry.DataDirectory + Path.DirectorySeparatorChar; }
        /// <summary>
        /// The stored file name: the engine's answer, or the one just captured.
        /// </summary>
        public string BinaryData { get => Answer?.BinaryValue ?? Element.AnswerValue?.GetDisplayText(); }
        public string BinaryPath { get => BinaryData == VFormData.NONE ? VFormData.NONE : FileBasePath + BinaryData; }
        public bool ForceCapture { get => true; }
        public virtual bool CopyToGallery { get => true; }
        public string TargetUrl { get => BinaryData == VFormData.NONE ? null : BinaryData; }
        /// <summary>
        /// A numeric base path names a form value the file is fetched from.
        /// </summary>
        public bool CaptureFromUrl { get => IsNumeric(FileBasePath); }
        /// <summary>
        /// Null when no binary data is set; otherwise the pending path joined with the stored name.
        /// </summary>
        public string BackgroundBinaryPath { get => TargetUrl == null ?  null : PendingBinaryPath + TargetUrl; }
        /// <summary>
        /// Where a file is written while it is recorded or fetched.
        /// </summary>
        public string PendingBinaryPath { get => CxPaths.PATH_TEMP_SOURCE_DATA; }
        /// <summary>
        /// What the question accepts.
        /// </summary>
        protected BinaryReference _bfqw { get => _v?.BinaryReference ?? new BinaryReference(Element); }
        /// <summary>
        /// The file a recording is written to, before it becomes the answer.
        /// </summary>
        protected string _FileName;

        protected virtual void SetFile(string filePath)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(filePath));
            _FileName = filePath;
            BackgroundRecorder.Instance().PendingFile = filePath;
        }

        /// <summary>
        /// The file name of a path or address.
        /// </summary>
        protected string fileName(string path)
        {
            return Path.GetFileName(path);
        }

        private SelectionListReturnDelegate _pendingSource;

        /// <summary>
        /// Gets a file from the camera or a folder (on the capture or select screen for the
        /// question's media type); the file is handed to callback, or, without one, becomes the
        /// answer.
        /// </summary>
        public void HandleDataSourceResult(bool camera, SelectionListReturnDelegate callback)
        {
            if (IsReadOnly)
                return;
            _pendingSource = callback;
            // A picked file stays where it is; a camera's capture is moved.
            DeleteSourceFile = camera;
            var media = _bfqw.BinaryFileTypes.Length > 0 ? _bfqw.BinaryFileTypes[0] : "";
            Capture(camera ? AppView.ExtImageCapture
                : media.StartsWith("image") ? AppView.ExtImageSelect
                : media.StartsWith("audio") ? AppView.ExtAudioSelect
                : media.StartsWith("video") ? AppView.ExtVideoSelect
                : AppView.ExtFileSelect);
        }

        /// <summary>
        /// A widget's own camera button ("btn_camera") captures through the camera.
        /// </summary>
        protected void HandleTapped(object parameter)
        {
            if ((parameter as VVisualElement)?.Name == "btn_camera")
                HandleDataSourceResult(true, null);
        }

        private void HandleAppState(string key, object value)
        {
            var data = value as AbstractSourceData;
            if (key == CxStrings.EF_FILE_SELECTED && data != null && Equals(data.Reference?.ToString(), Reference?.ToString()))
                SetBinaryData(data.FilePath);
        }

        /// <summary>
        /// Queues the download of the question's file (or of the file at url) from the service
        /// to the entry's folder.
        /// </summary>
        protected virtual bool Download(string url)
        {
            var fn = Path.GetFileName(url ?? BinaryData);
            if (string.IsNullOrEmpty(fn) || Parent?.ActiveEntry == null)
                return false;
            if (!File.Exists(FileBasePath + fn))
            {
                Transfer.EnqueueIfNew(Transfer.CreateFileDownload(Parent.ActiveEntry.DataDirectory, fn, Parent.ActiveEntry.Id, TransferType.FormEntryFileDown, Transfer.PRIORITY_REALTIME, TransferStatus.Pending));
                Synotec.Mobile.Workers.TransferWorker.StartSilent();
            }
            return true;
        }

        public string GetTitle()
        {
            return Element.QuestionText;
        }

        public override void ClearAnswer()
        {
            // Resets the stored value but leaves the file on disk; DeleteBinary removes it.
            base.ClearAnswer();
            UpdateBinaryUI();
        }

        /// <summary>
        /// A recorded (pending) file that has been written becomes the answer when the value
        /// changes.
        /// </summary>
        public override void RefreshWidget(TorriTia.Core.Model.FormElementStateChange changeFlag)
        {
            base.RefreshWidget(changeFlag);
            if (changeFlag == TorriTia.Core.Model.FormElementStateChange.ValueChanged && _FileName != null && File.Exists(_FileName))
            {
                var file = _FileName;
                _FileName = null;
                DeleteSourceFile = true;
                SetBinaryData(file);
            }
        }

        protected virtual void UpdateBinaryUI()
        {
            if (_v?.ClearBtn != null)
                _v.ClearBtn.Visible = !_v.ReadOnly && CanClear && BinaryData != null;
        }
        protected void DeleteBinary()
        {
            if (File.Exists(BinaryPath))
            {
                File.Delete(BinaryPath);
            }
        }
        public override IAnswerData GetAnswer()
        {
            if (BinaryData == null)
                return null;
            return new FileData(Reference)
            {
                Value = BinaryData
            };
        }

        /// <summary>
        /// The capture screen for this widget is opened; it hands the captured file back through
        /// SetBinaryData.
        /// </summary>
        protected void Capture(AppView captureView)
        {
            if (IsReadOnly)
                return;
            IsWaitingForData = true;
            AppConfig.Navigation.Navigate(captureView, new object[] { this });
        }

        /// <summary> Copies the captured file into the entry's folder, makes it the answer and
        /// updates the widget </summary>
        /// <param name="result">the captured file's path</param>
        public virtual void SetBinaryData(string result)
        {
            IsWaitingForData = false;
            // A file asked for through HandleDataSourceResult goes to its callback first.
            var source = _pendingSource;
            _pendingSource = null;
            if (source != null && !string.IsNullOrEmpty(result))
            {
                source(new VPopupList.PopupFileParams { fileimportdata = new AbstractSourceData { FilePath = result } });
                return;
            }
            var name = StoreBinary(result);
            if (name != null)
            {
                Answer = new AnswerData { BinaryValue = name };

                Parent.ScreenRun(() =>
                {
                    SaveAnswer();
                    UpdateBinaryUI();
                });
            }
        }

        /// <summary>
        /// Copies (or moves) the captured file into the entry's folder; returns its stored name,
        /// or null when there is no file or it is too large (the user is told).
        /// </summary>
        protected string StoreBinary(string result)
        {
            if (string.IsNullOrEmpty(result) || !File.Exists(result))
                return null;
            var r = IsFileTooLarge(result);
            if (r.Success)
            {
                lock (_binaryLock)
                {
                    Directory.CreateDirectory(FileBasePath);
                    var name = Element.DataName + "-" + DateTime.Now.ToString("yyyyMMddHHmmss") + Path.GetExtension(result);
                    if (DeleteSourceFile)
                        File.Move(result, FileBasePath + name, true);
                    else
                        File.Copy(result, FileBasePath + name, true);
                    return name;
                }
            }
            // A file that is too large is not kept, and the user is told.
            VErrorMessage.Error(_v, r.Message);
            return null;
        }

        public byte[] _OriginalData { get => BinaryPath != null && File.Exists(BinaryPath) ? File.ReadAllBytes(BinaryPath) : null; }

        public void UpdateImg(string path, string ext)
        {
            SetBinaryData(path);
        }

        protected MethodResult IsFileTooLarge(string result)
        {
            // Missing files pass the check.
            if (MaxFileSizeMB > 0 && File.Exists(result))
            {
                var info = new FileInfo(result);
                long bytes = info.Length;
                // Long arithmetic keeps the limit from overflowing, e.g. 5 MB gives 5,242,880
                // bytes, while 2048 MB would exceed int range.
                if (bytes > MaxFileSizeMB * 1024L * 1024L)
                {
                    var r =  new MethodResult(false, string.Format(CxStrings.EF_FILE_TOO_BIG, MaxFileSizeMB));
                    return r;
                }
            }
            return new MethodResult(true, CxStrings.FILE_OK);

        }
        private bool IsWaitingOrEmpty(VVisualElement a)
        {
            return (IsWaitingForData || string.IsNullOrEmpty(_v.BinaryData));
        }

        #region private statics
        static object _binaryLock = new object();
        #endregion

        #region private
        private void HandleElementLoaded(VVisualElement a)
        {
        }

        private static bool IsNumeric(string value)
        {
            int number;
            return int.TryParse(value?.TrimEnd(Path.DirectorySeparatorChar), out number);
        }
        #endregion
    }
}
