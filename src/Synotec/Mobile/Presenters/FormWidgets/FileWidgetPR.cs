/*
 * Presents a file field: a choose/view/upload button block, plus a camera button when the
 * question's source type includes the camera. Choosing routes the picked file through the
 * EF_FILE_SELECTED app state into the base class's SetBinaryData, which stores it as the answer.
 * Each refresh updates the buttons and, after a delay, checks the stored file, starting a download
 * when it is missing or empty and marking the buttons with a warning or broken-link watermark.
 */
using Synotec.Common;
using Synotec.Mobile.Local;
using Synotec.Mobile.Main;
using Synotec.Mobile.UI;
using TorriTia.Core;
using TorriTia.Core.Model;
using TorriTia.Core.Model.DataTypes;
using System;
using System.Linq;
using System.IO;

namespace Synotec.Mobile.Presenters.FormWidgets
{
    public class FileWidgetPR : BinaryWidgetPR<FileVWidget>
    {
        /// <summary>
        /// True only when some accepted type is longer than three characters: {"pdf"} gives false,
        /// {"image/png"} gives true.
        /// </summary>
        public bool DoesLimitFileTypes { get => (AcceptableFileTypes.Length > 0) && AcceptableFileTypes.Max(e => e.Length) > 3; }
        public string[] AcceptableFileTypes { get => _bfqw.BinaryFileTypes; }
        protected override void InitialiseView()
        {
            base.InitialiseView();

            var br = _v.BinaryReference;
            var qref = _v.Reference;
            // SourceType is a flag set; the camera button is added only when the Camera flag is
            // present.
            var addCamera = (br.SourceType & DataSourceType.Camera) == DataSourceType.Camera;

            var hs = VStack.AddChildView(new VFileButtons(_v)
            {
                ChooseTitle = Localisations.UpdateText(_v, "Choose_Text"),
                ViewTitle = Localisations.UpdateText(_v, "View_Text"),
                UploadTitle = Localisations.UpdateText(_v, "Upload_Text"),
            });
            ViewElement<VButtonA> btn;
            if (addCamera)
            {
                btn = hs.AddChildView(new VButtonA(qref, TextType.IconChild)
                {
                    IconPath = "ico_tool_edit_camera_picture",
                    IconWidth = 24,
                    IconHeight = 24,
                    Text = "Camera",
                    Name = "btn_camera",
                    Visible = true
                });
                // HandleTapped acts only on an element named "btn_camera", capturing through the
                // camera with no callback so the photo is stored as the answer directly.
                btn.OnTapped += HandleTapped;
            }

            // The block's taps also go to HandleTapped, which ignores any that do not come from a
            // "btn_camera" element.
            hs.OnTapped += HandleTapped;
            hs.AddHandlers(ChooseTapped).AddHandlers(ViewTapped);
            _v.ChooseBtn = hs.ChooseBtn;
            _v.ViewBtn = hs.ViewBtn;
            _v.ChooseBtn.Visible = !IsReadOnly;
            // This refresh sets the view button and the clear button for an existing answer.
            RefreshWidget(FormElementStateChange.All);
        }
        /// <summary> Updates the File info block according to the data set in file name and size, and loads a preview </summary>
        /// <param name="result"></param>
        public override void SetBinaryData(string result)
        {
            base.SetBinaryData(result);
        }

        public override void RefreshWidget(FormElementStateChange changeFlag)
        {
            base.RefreshWidget(changeFlag);
            _v.ViewBtn.Visible = BinaryData != null;
            UpdateBinaryUI();
            if (StateChange.IsVisible(changeFlag))
            {
                _v.ShowFileMessage = true;
            }

            // The file check is deferred through VForm.InvokeAfterDelay and reads BinaryPath when
            // it runs, not when the refresh was asked for.
            VForm.InvokeAfterDelay(200, () =>
            {
                if (_v.BinaryPath != VFormData.NONE)
                {
                    var fileinfo = new FileInfo(_v.BinaryPath);
                    var isValid = fileinfo.Exists && fileinfo.Length > 0;
                    // A downloaded entry's file is fetched.
                    if (!isValid)
                        FetchAnswerFromTargetUrl();
                    VisitVControls(_v, e =>
                    {
                        if (e is VUploadButton || e is VViewButton)
                        {
                            var wt = _v.ShowFileMessage && _v.HasInvalidValue ? "_icons_warningvalidation_icowarningsmall" : "clear";
                            // A missing or empty file outranks the validation warning: the
                            // broken-link watermark replaces it.
                            wt = isValid ? wt : "ico_draw_link_broken";
                            e.Watermark = wt;
                        }
                    });
                }
            });
        }

        public void ChooseTapped(object parameter)
        {
            var dsType = _v.BinaryReference.SourceType;
            var addFolder = (dsType & DataSourceType.Folder) == DataSourceType.Folder;
            var addCamera = (dsType & DataSourceType.Camera) == DataSourceType.Camera;

            SelectionListReturnDelegate callback = delegate (VPopupList.SelectionListPopupParams rslt)
            {
                if (rslt is VPopupList.PopupFileParams)
                {
                    var fp = rslt as VPopupList.PopupFileParams;
                    var asd = (fp.fileimportdata as AbstractSourceData);
                    asd.Reference = _v.Reference;
                    AppConfig.PushStateInt(CxStrings.EF_FILE_SELECTED, asd);
                    _v.NotifyDataChange();
                }
            };
            // Offering both sources shows the popup to choose between them; a single source goes
            // straight to it, and with neither flag set the folder path is taken because addCamera
            // is false.
            if (addCamera && addFolder)
            {
                VPopupList.ShowFilePopup(_v, callback);
            }
            else
            {
                HandleDataSourceResult(addCamera, callback);
            }

        }

        public void ViewTapped(object parameter)
        {
            VForm.SafeStartProcess("iexplore", _v.BinaryPath);
        }
        public void FetchAnswerFromTargetUrl(string targetUrl = null)
        {
            // Without a url, the temporary path of the stored file is tried, then the entry's
            // folder itself, and only the file name is kept.
            var url = targetUrl ?? (BackgroundBinaryPath ?? FileBasePath);
            var fn = fileName(url);
            var dlpath = FileBasePath + fn;
            var dlref = _v.Reference;
            if (!File.Exists(BackgroundBinaryPath + dlpath))
            {
                Exception ex = null;
                var dlurl = targetUrl == null ? dlpath : null; // if we're providing a url allow it to be fetched externally, otherwise it must already be downloaded

                // The download callback clears FORM_PENDING_BACKGROUND_DOWNLOADS and refreshes
                // with ValueChanged, which runs the delayed file check again.
                AppConfig.DownloadBinary(dlref, () =>
                {
                    AppConfig.PushStateBool(CxStrings.FORM_PENDING_BACKGROUND_DOWNLOADS, false);
                    RefreshWidget(FormElementStateChange.ValueChanged);
                }, ex ?? new Exception("Failed to download from server"), dlurl: dlurl);

            }
        }

        #region private

        bool FileMessageVisible(VVisualElement a)
        {
            return true;
        }
        bool ViewEnabled(VControl a)
        {
            return true;
        }
        bool UploadVisible(VVisualElement a)
        {
            return true;
        }

        void SetValidity(bool a)
        {
            SetValue(a ? StateChange.VALID : StateChange.INVALID, _v.GetKeyName("validity"));
        }
        void HandleFileResult(string a)
        { }
        #endregion
    }
}
