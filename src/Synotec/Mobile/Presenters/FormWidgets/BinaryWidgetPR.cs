using Synotec.Common;
using Synotec.Mobile.Main;
using Synotec.Mobile.UI;
using TorriTia.Core;
using TorriTia.Core.Model;
using TorriTia.Core.Model.Audits;
using TorriTia.Core.Model.Data;
using System.ComponentModel;
using System.IO;

namespace Synotec.Mobile.Presenters.FormWidgets
{
    /// <summary>
    /// Base for fields whose answer is a file. BinaryData holds the file name relative to
    /// FileBasePath, or NONE.
    /// </summary>
    public abstract class BinaryWidgetPR<V> : FormWidgetPresenter<V>, IBinaryWidgetPR, IGetsExternalData
        where V : BinaryVWidget
    {
        public override void Initialise()
        {
            base.Initialise();
            // Read-only fields and an empty base path never subscribe.
            if (!_v.ReadOnly && !string.IsNullOrEmpty(FileBasePath))
            {
                int fp;
                // A numeric FileBasePath is read as a form value index. The UI refreshes when the
                // value at that index with this widget's name (case-insensitive) changes.
                if (IsNumeric(FileBasePath, out fp))
                {
                    _v.Page.Form.FormData.OnFormValueChange += (r, n) =>
                    {
                        if (r == fp && string.Compare(n, _v.Name, true) == 0)
                        {
                            UpdateBinaryUI();
                        }
                    };
                }
            }
        }
        protected virtual bool CanClear { get => true; }
        public bool IsWaitingForData { get; set; }
        /// <summary> If true (default), remove the source file once the copy is made. This saves space because the data is copied into application. </summary>
        public bool DeleteSourceFile { get; protected set; } = true;
        /// <summary>
        /// Zero disables the size check.
        /// </summary>
        public int MaxFileSizeMB { get; protected set; } = 0;
        /// <summary>
        /// Null when no binary data is set; otherwise the pending path joined with the stored name.
        /// </summary>
        public string BackgroundBinaryPath { get => TargetUrl == null ?  null : PendingBinaryPath + TargetUrl; }
        public string BinaryPath { get => _v.BinaryData == VFormData.NONE ? VFormData.NONE : FileBasePath + _v.BinaryData; }
        public bool ForceCapture { get => true; }
        public virtual bool CopyToGallery { get => true; }
        public string TargetUrl { get => _v.BinaryData == VFormData.NONE ? null : _v.BinaryData; }
        public bool CaptureFromUrl { get => IsNumeric(FileBasePath); }

        public override void ClearAnswer()
        {
            // Resets the stored value but leaves the file on disk; DeleteBinary removes it.
            _v.ClearValue(VEditableData.MaxLengthProperty);
            _v.EditableValue = 0;
            UpdateBinaryUI();
        }

        protected virtual void UpdateBinaryUI() { }
        protected void DeleteBinary()
        {
            if (File.Exists(BinaryPath))
            {
                File.Delete(BinaryPath);
            }
        }
        public override IAnswerData GetAnswer()
        {
            return new FileData(Reference)
            {
                Value = _v.BinaryData
            };
        }

        protected virtual void SetFile(string filePath)
        {
            _FileName = filePath;
        }

        /// <summary> Updates the File info block according to the data set in file name and size, and loads a preview </summary>
        /// <param name="result"></param>
        public virtual void SetBinaryData(string result)
        {
            var r = IsFileTooLarge(result);
            if (r.Success)
            {
                // The waiting flag and stored data change at once, while the form value is set 200
                // ms later.
                IsWaitingForData = false;

                _v.BinaryData = result;

                VForm.InvokeAfterDelay(200, () =>
                {
                    SetValue(result, VAlignment.None, _v.Name);
                    UpdateBinaryUI();
                });
            }
            else
            {
                // A file that is too large leaves BinaryData and the waiting flag unchanged.
                VErrorMessage.Error(_v, r.Message);
            }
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
        #endregion
    }
}
