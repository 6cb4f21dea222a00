/*
 * Presents a recording field: a record button, a choose/view/upload block and a play button.
 * Recording runs through the shared BackgroundRecorder: CaptureTapped names a pending temporary
 * file with SetFile and starts the recorder, and after a confirmed stop a ValueChanged refresh
 * lets the base class move that file into the entry's folder as the answer. ChooseTapped picks an
 * existing file instead, and that file comes back through the EF_FILE_SELECTED app state. Recorder
 * state events mark the validity value invalid while this widget's own recording runs.
 */
using Synotec.Common;
using Synotec.Mobile.Local;
using Synotec.Mobile.Main;
using Synotec.Mobile.UI;
using TorriTia.Core;
using TorriTia.Core.Model;
using TorriTia.Core.Model.DataTypes;
using System.IO;

namespace Synotec.Mobile.Presenters.FormWidgets
{
    public class AudioWidgetPR : BinaryWidgetPR<AudioVWidget>
    {
        protected override void InitialiseView()
        {
            base.InitialiseView();

            var qref = _v.Reference;

            var recordBtn = VStack.AddChildView(new VButtonA(qref, TextType.Title)
            {
                Name = "btn_start",
                Text = Localisations.UpdateText(_v, CaptureStop_Text),
                OnTapped = CaptureTapped,
            });

            // Both the choose and view actions of the block are wired here; viewing plays the
            // recording through PlayTapped.
            VStack.AddChildView(new VFileButtons(_v)
            {
                ChooseTitle = Localisations.UpdateText(_v, "Choose_Text"),
                ViewTitle = Localisations.UpdateText(_v, "View_Text"),
                UploadTitle = Localisations.UpdateText(_v, "Upload_Text")
            }.AddHandlers(ChooseTapped).AddHandlers(PlayTapped));

            var playbackBtn = VStack.AddChildView(new VButtonA(qref, TextType.Title)
            {
                Name = "btn_play",
                Text = Localisations.UpdateText(_v, PlayStop_Text),
                OnTapped = PlayTapped
            });
            _v.CaptureBtn = recordBtn;
            _v.PlayBtn = playbackBtn;
            _v.ChooseBtn = VStack.FindChildView<VChooseButton>(e => true);
            // The recorder is one shared instance that holds this handler, so Release must remove
            // it; otherwise a released widget keeps receiving recording events.
            BackgroundRecorder.Instance().RecordingStateChanged += OnRecordingStateChanged;
        }

        public override void Release()
        {
            BackgroundRecorder.Instance().RecordingStateChanged -= OnRecordingStateChanged;
            base.Release();
        }
        public string CaptureStop_Text { get => "#Form_AudioWidget_Capture"; }
        public string PlayStop_Text { get => "#Form_AudioWidget_Play"; }
        #region IUIResponderHandlers

        public void CaptureTapped(object parameter)
        {
            var vstack = VStack;
            vstack.Visible = true;
            var label = vstack.FindChildView<VButtonA>(e => e.Name == "btn_start");

            if (label != null)
            {
                var starttext = Localisations.UpdateText(_v, CaptureStop_Text);

                // A stopped recorder means this tap starts a recording; otherwise it offers to
                // stop the running one.
                if (BackgroundRecorder.Instance().IsStopped)
                {
                    // The pending file is named from the question reference, so each question
                    // records to its own temporary file; a video question's is a video (.mp4).
                    var video = _bfqw.BinaryFileTypes.Length > 0 && _bfqw.BinaryFileTypes[0].StartsWith("video");
                    // SetFile also creates the folder and sets the recorder's PendingFile, which
                    // OnRecordingStateChanged compares with _FileName.
                    SetFile(CxPaths.PATH_TEMP_SOURCE_DATA + _v.Reference.ToString() + (video ? ".pending.mp4" : ".pending.wav"));
                    // The start is deferred through VForm.InvokeAfterDelay; the vstack and label
                    // captured above are used inside the callbacks.
                    VForm.InvokeAfterDelay(100, () =>
                    {
                        Policy.PreExecute(e => vstack.UpdateBusy(true, false));
                        // Only file names are passed; BackgroundBinaryPath is null when TargetUrl
                        // is, and Path.GetFileName then returns null.
                        BackgroundRecorder.Instance().TryStartRecording(fileName(_v.BackgroundBinaryPath), fileName(_v.BinaryPath));
                        Policy.LeftWaiting = true;
                        // The first callback swaps in the stop text and clears the busy state; the
                        // second replaces Policy with what assureValidState returns for the stack.
                        Policy.WaitNThenUpdate(1, 0.5, new string[] {
                            FormData.SharedFormData.KeyGen(_v.Reference, _v.GetKeyName("value"), "Changed"),
                            FormData.SharedFormData.KeyGen(_v.Reference, _v.GetKeyName("validity"), "Changed"),
                        }, (a) =>
                        {
                            label.Text = Localisations.UpdateText(_v, "Stop_Text");
                            Policy.PreExecute(e => vstack.UpdateBusy(false, true));
                        }, (a) =>
                        {
                            Policy = assureValidState(vstack);
                        });
                    });

                }
                else
                {
                    // Stopping needs a Yes; any other answer leaves the recording running and the
                    // stop text in place.
                    if (System.Windows.MessageBox.Show(Localisations.UpdateText(_v, "StopRecordingVoice"),
                                "",
                                   System.Windows.MessageBoxButton.YesNo) == System.Windows.MessageBoxResult.Yes)
                    {
                        Policy.PreExecute(e => vstack.UpdateBusy(true, false));

                        BackgroundRecorder.Instance().StopRecording((successful) =>
                        {
                            // Success is read from the recorder's IsStopped, not from the
                            // callback's flag.
                            if (BackgroundRecorder.Instance().IsStopped)
                            {
                                // This refresh turns the recording into the answer:
                                // BinaryWidgetPR.RefreshWidget finds _FileName on disk, clears it,
                                // sets DeleteSourceFile and calls SetBinaryData, which moves the
                                // file into the entry's folder under a timestamped name.
                                VForm.InvokeAfterDelay(50, () =>
                                {
                                    RefreshWidget(FormElementStateChange.ValueChanged);
                                });

                                label.Text = starttext;
                                Policy.PreExecute(e => vstack.UpdateBusy(false));
                            }
                            else
                            {
                                Policy = assureValidState(vstack);
                            }

                        });

                    }
                }
            }
        }

        public void ChooseTapped(object parameter)
        {
            // Passing false opens the select screen for the question's media type and sets
            // DeleteSourceFile to false, so the picked file is copied, not moved.
            HandleDataSourceResult(false, (result) =>
            {
                // SetBinaryData hands the picked path here first; pushing EF_FILE_SELECTED with
                // this reference makes HandleAppState call SetBinaryData again, and with the
                // callback now cleared that second call stores the file.
                if (result is VPopupList.PopupFileParams)
                {
                    var p = result as VPopupList.PopupFileParams;
                    var im = (p.fileimportdata as AbstractSourceData);
                    im.Reference = _v.Reference;
                    AppConfig.PushStateInt(CxStrings.EF_FILE_SELECTED, im);
                    _v.NotifyDataChange();
                }
            });
        }

        public void PlayTapped(object parameter)
        {
            var vstack = VStack;
            var btnimg = vstack.FindChildView<VButtonA>(e => e.Name == "btn_play");
            if (btnimg != null)
            {
                var starttext = Localisations.UpdateText(_v, PlayStop_Text);
                if (BackgroundRecorder.Instance().IsStopped)
                {
                    Policy.PreExecute(e => vstack.UpdateBusy(true, false));
                    // The stored file in the entry's folder is preferred; if it is missing, the
                    // temporary path under BackgroundBinaryPath is played.
                    var file = !File.Exists(_v.BinaryPath) ? _v.BackgroundBinaryPath : _v.BinaryPath;
                    bool playback = _v.IsSet;
                    var success = playback ? AppConfig.PlayVoiceRecording(file, () =>
                   {
                       btnimg.Text = starttext;
                       Policy.PreExecute(e => vstack.UpdateBusy(false));
                   }) : false;
                    Policy.LeftWaiting = true;
                    // With nothing set this reports ERR_PLAYBACK_FAILED_1CB; after a successful
                    // start the busy state stays until the playback's completion callback clears
                    // it.
                    Policy.WaitNThenUpdate(1, (a) =>
                    {
                        if (playback)
                        {
                            if (success)
                            {
                                btnimg.Text = Localisations.UpdateText(_v, PlayStop_Text);
                            }
                            else
                            {
                                Policy.PreExecute(e => vstack.UpdateBusy(false));
                            }
                        }
                        else
                        {
                            Policy.PreExecute(e => vstack.UpdateBusy(false));
                            VErrorMessage.Error(_v, FormMain.ERR_PLAYBACK_FAILED_1CB);
                        }

                    }, (a) =>
                      {
                          Policy = assureValidState(vstack);
                      });

                }
                else
                {
                    // A tap while the recorder runs stops it; StopVoiceRecording's callback
                    // restores the text and busy state, and only a false return resets Policy
                    // here.
                    Policy.PreExecute(e => vstack.UpdateBusy(true, false));
                    if (AppConfig.StopVoiceRecording(false, (a) =>
                    {
                        btnimg.Text = starttext;
                        Policy.PreExecute(e => vstack.UpdateBusy(false));
                    }))
                    {
                    }
                    else
                    {
                        Policy = assureValidState(vstack);
                    }

                }
            }
        }
        #endregion


        #region private

        bool CanPlay(VVisualElement a)
        {
            return (_v.IsSet && _v.BinaryData != VFormData.NONE && BackgroundRecorder.Instance().IsStopped);
        }
        bool IsPlayable(VControl a)
        {
            return (_v.IsSet && _v.BinaryData != VFormData.NONE && File.Exists(_v.BinaryPath));
        }
        bool IsFixedLength(VVisualElement a)
        {
            return (_v.BinaryReference.MaxLength == _v.BinaryReference.MinLength);
        }
        bool IsFileSizeKnown(VControl a)
        {
            return (_v.BinaryData != VFormData.NONE); // FileSize is known
        }
        bool IsNotRecorded(VVisualElement a)
        {
            return (!_v.IsSet)
                   && (_v.BinaryData == VFormData.NONE)
                   && BackgroundRecorder.Instance().IsStopped; // File is not recorded 
        }
        bool PlaybackOffered(VControl a)
        {
            return _v.OfferPlayback;
        }

        void SetValidity(bool a)
        {
            SetValue(a ? StateChange.VALID : StateChange.INVALID, _v.GetKeyName("validity"));
        }
        /// <summary>
        /// _FileName is set by SetFile before recording and cleared once RefreshWidget stores the
        /// file, so only this widget's own pending recording matches.
        /// </summary>
        void OnRecordingStateChanged(bool a)
        {
            // This widget's recording started (no valid value until it stops) or stopped.
            if (_FileName != null && BackgroundRecorder.Instance().PendingFile == _FileName)
                SetValidity(!a);
        }

        void OnEditingChanged(bool a)
        {
        }

        #endregion
    }

}
