/*
 * Presents a gallery form widget bound to a repeating group. It keeps one GalleryRow per group
 * instance in RowData and shows them a page at a time. InitialiseView finds the thumbnail columns
 * and subscribes OnDataModelChange to the parent instance. Initialise then sets the copy flag,
 * page size and paging mode, so it must run before any page arithmetic. A removal or clear
 * rebuilds everything through InitialiseView and Undo, while an insert at the end appends one row.
 * ProcessMediaFiles links returned media files back to tree references.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Synotec.Common;
using TorriTia.Core.Model;
using TorriTia.Core.Model.Data;
using Synotec.Mobile.UI;
using Synotec.Mobile.Hardware;
using TorriTia.Core.Model.Instance;
using Synotec.BusinessLogic;
using Synotec.Common.ServiceModel.Screens;
using Synotec.Utility;
using System.IO;
using System.Collections.Concurrent;
using Synotec.Mobile.Controls;

namespace Synotec.Mobile.Presenters.FormWidgets
{
    public partial class GalleryWidgetPR : FormWidgetPresenter<GalleryVWidget>, IGetsExternalData
    {
        #region Properties

        /// <summary>
        /// Set to true by ChooseTapped before media is picked, so the widget can tell on return
        /// that external data is expected.
        /// </summary>
        public bool IsWaitingForData { get; set; }

        /// <summary>
        /// Each appearance-backed property reads AppearanceProps on every access, so nothing is
        /// cached and a changed setting shows up on the next read.
        /// </summary>
        public int ImagesPerRow
        {
            get
            {
                return AppearanceProps.GetInt("image-columns");
            }
        }

        public int ImageSize
        {
            get
            {
                return AppearanceProps.GetInt("image-size");
            }
        }

        public string CaptionDataName
        {
            get
            {
                return AppearanceProps.GetString("caption-data");
            }
        }

        public bool ShowCaptionPopup
        {
            get
            {
                return AppearanceProps.GetBool("show-caption-popup");
            }
        }

        public bool CopyToGallery
        {
            get;
            private set;
        }

        public int CurrentImageCount
        {
            get
            {
                // Counts rows, one per group instance, whether or not the row holds an image.
                return RowData.Count;
            }
        }

        public List<int> DisplayColumnIndexes { get; set; }

        GroupDef galleryGroup
        {
            get
            {
                // Null when the instance parent is not a GroupDef.
                return this.InstanceNode.InstanceParent as GroupDef;
            }
        }

        public int? RepeatMax
        {
            get
            {
                // Nullable: passes through RuntimeCount unchanged.
                return FormWidgetData.RuntimeCount;
            }
        }

        public bool IncludeGeo
        {
            get
            {
                return AppearanceProps.GetBool("include-geo");
            }
        }

        public bool FastAcquisition
        {
            get { return AppearanceProps.GetBool("fast-acquisition"); }
        }

        public int GeoAccuracy
        {
            get { return AppearanceProps.GetInt("geo-accuracy"); }
        }


        public bool ShouldApplyWatermark
        {
            get
            {
                return AppearanceProps.GetBool("apply-watermark");
            }
        }

        public string WatermarkText
        {
            get
            {
                return AppearanceProps.GetString("watermark-text");
            }
        }

        public string WatermarkBgColor
        {
            get
            {
                return AppearanceProps.GetString("watermark-bgcolor");
            }
        }

        public ScreenDesignFontStyle WatermarkStyle
        {
            get
            {
                return AppearanceProps.GetEnum<ScreenDesignFontStyle>("watermark-style");
            }
        }

        public ScreenDesignAlignment WatermarkAlignment
        {
            get { return AppearanceProps.GetEnum<ScreenDesignAlignment>("watermark-align"); }
        }

        public bool PagingAndSearchEnabled
        {
            get;
            set;
        }

        public PageDirection PageDirection
        {
            get;
            set;
        }

        public int PageSize
        {
            get;
            private set;
        }

        public int CurrentPage
        {
            get;
            private set;
        }

        public int LastPage
        {
            get
            {
                // Zero-based page index. With 3 images per row PageSize is 12, so 25 rows give
                // (25-1)/12 = 2, meaning pages 0 to 2. Zero rows give -1/12, which truncates to 0.
                // PageSize is only set in Initialise; before that it is 0 and this division
                // throws.
                return (RowData.Count - 1) / PageSize;
            }
        }

        string Search { get; set; }

        #endregion

        protected override void InitialiseView()
        {
            // Removing all predicates turns an instance path into a definition path, so the
            // dictionary lookup finds the group definition rather than one instance of it.
            TreeReference galleryPath = (InstanceNode.InheritedReference ?? FormWidgetData.Element.BindRef).RemoveAllPredicates();
            // If the node is not a GroupDef the cast yields null and the next statement throws.
            // The TakeWhile that follows stops at the first child that is not a display-type
            // question, so any qualifying question after it is not a column.
            var galleryElement = this.DictionaryNode[galleryPath] as GroupDef;

            // by convention, we assume graphic/text/numeric in order - these are the ones that show up in thumbnail summaries
            DisplayColumnIndexes = galleryElement.Children.TakeWhile(child => child is QuestionDef && IsDisplayColumn(child as QuestionDef)).SelectCountable().Select(e => e.Number).ToList();

            // Listens on the instance one level above this node, so inserts, removals and clears
            // of sibling group instances reach OnDataModelChange.
            InstanceNode[InstanceNode.XPath.UpTo(InstanceNode.XPath.Depth-1)].Instance.AttachListener(ModelChangeEvent.ANY_CHANGE, OnDataModelChange, null);

            // Stores Undo as a delegate in m_undoAction.
            m_undoAction = new Action(Undo);
        }

        public override void Initialise()
        {
            base.Initialise();

            // find out if the data should be copied to the gallery
            var groupDef = InstanceNode.InstanceParent as GroupDef;

            if (groupDef != null)
            {
                // The flag is only ever set to true here. A group whose calculate expression calls
                // image( feeds its data into the gallery.
                if (groupDef.Bind.Calculate.Contains("image(")) this.CopyToGallery = true;
            }
            
            // Shifting left by 2 multiplies by 4, so 3 images per row gives a PageSize of 12.
            PageSize = ImagesPerRow << 2; // 4 rows per page

            // Assumes the active screen is a VLayout; otherwise page is null and the next line
            // throws.
            VLayout page = (ActiveScreen as VLayout);
            this.PagingAndSearchEnabled = page.PagingAndSearchEnabled;
            this.PageDirection = page.PageDirection;

            Search = String.Empty;
        }

        #region Getting and Setting Answers

        public override IAnswerData GetAnswer()
        {
            // Returns null because the widget's data lives in the repeated group instances, not in
            // a single answer.
            return null;
        }


        public override void ClearAnswer()
        {
        }

        public override void RefreshWidget(FormElementStateChange changeFlag)
        {
            base.RefreshWidget(changeFlag);
        }

        #endregion

        protected override bool DisplayHorizontal
        {
            get
            {
                return false;
            }
        }

        protected override bool DisplaySmall
        {
            get
            {
                return false;
            }
        }

        #region Image Logic

        public string GetFilePath(string fileName)
        {
            return OpenRosaPackageProvider.Instance.GetMediaFilePath(fileName);
        }

        public void ApplyWatermark(Dictionary<string, TreeReference> fileRefPairs)
        {
        }

        /// <summary>
        /// Post-process the media files; the Gallery widget looks for metadata in the comments area.
        /// We look for the bound path in that area to associate back the image
        /// </summary>
        public List<string> ProcessMediaFiles(List<string> filePaths)
        {
            // Keyed by file name, so a later file with the same name overwrites the earlier entry.
            var dict = new Dictionary<string, TreeReference>();

            foreach (string filePath in filePaths)
            {
                var fileName = Path.GetFileName(filePath);
                var metadata = OpenRosaPackageProvider.Instance.GetFileMetadata(fileName);

                if (metadata == null) continue;

                // A reference stored in the metadata wins. Otherwise the comments must be
                // '+'-separated, and the second segment is parsed and resolved against the
                // instance; "a+b" yields "b". Files without metadata, or with fewer than two
                // segments, are skipped.
                if (metadata.Reference != null) dict[fileName] = metadata.Reference;
                else
                {
                    var pathString = metadata.Comments;
                    if (String.IsNullOrEmpty(pathString)) continue;
                    string[] stringArray = pathString.Split('+');
                    if (stringArray.Length < 2) continue;

                    TreeReference tr = TreeReference.ParseReference(stringArray[1], true);
                    dict[fileName] = InstanceNode.Instance.ResolveReference(tr);
                }
            }

            if (dict.Count > 0) ApplyWatermark(dict);

            // Returns the same list it was given; only the reference map is built here.
            return filePaths;
        }

        #endregion

        #region View Events

        public void ChooseTapped(Synotec.Mobile.UI.VVisualElement v)
        {
            // insert a marker so we know whether or not we are waiting for data when we come back
            IsWaitingForData = true;
        }

        public void CaptureTapped(Synotec.Mobile.UI.VVisualElement v)
        {
        }

        #endregion
        #region Private Methods

        public static bool IsDisplayColumn(QuestionDef q)
        {
            // Null gives false. Only image, audio, text, integer, decimal and date questions count
            // as display columns.
            return q != null ? (q.DataType == FormDataType.Image || q.DataType == FormDataType.Audio || q.DataType == FormDataType.Text || q.DataType == FormDataType.Integer || q.DataType == FormDataType.Decimal || q.DataType == FormDataType.Date ) : false;
        }

        private void Undo()
        {
            try
            {
                // One row for each child whose inherited reference has at least one value. Rows
                // are rebuilt with indexes 0 to length-1 and no Data, so earlier row data is
                // dropped.
                int length = Children.Where(x => x.InstanceNode.InheritedReference.GetValueCount() > 0).Count();
                RowData = new List<GalleryRow>(length);
                            
                // stuff the main group paths into the row data
                for (int i = 0; i < length; i++)
                {
                    RowData.Add(new GalleryRow { Index = i });
                }

                // If anything throws, the catch discards it and RowData keeps whatever was last
                // assigned.
                WrapRows(false);
            }
            catch (Exception e)
            {
            }
        }

        private void OnDataModelChange(object sender, EventArgs e)
        {
            // check if there is a new group instance, in which case we need to reset everything
            var args = e as ModelChangeEventArgs;

            // Removal or clear can shift every index, so the view and rows are regenerated from
            // scratch.
            if (args.ChangeType == ModelChangeType.Remove || args.ChangeType == ModelChangeType.Clear)
            {
                // if something was removed, the best thing we can do is regenerate everything
                InitialiseView();
                Undo();
            }
            else if (args.ChangeType == ModelChangeType.Insert && args.Node.Reference.BaseElement.ParentElement == Definition && args.Node.ParentMultiplicity == RowData.Count)
            {
                // a new instance of the group has been added, we need to add a corresponding ImageRow
                int multi = args.Node.ParentMultiplicity;
                
                // Reached only when the inserted node belongs to this definition and its
                // multiplicity equals RowData.Count, which means it was appended at the end; other
                // inserts are ignored. With 5 rows and multiplicity 5, rows 0 to 4 are copied with
                // their Index and Data, and row 5 is added empty.
                var temp = RowData;
                RowData = new List<GalleryRow>(multi + 1);

                // stuff the main group paths into the row data
                for (int i = 0; i < multi; i++)
                    RowData.Add(new GalleryRow { Index = temp[i].Index, Data = temp[i].Data });

                RowData.Add(new GalleryRow { Index = multi });

                WrapRows(false);

                // Jumps to the last page, where the new row sits, only when RequestedPage is 0.
                if (RequestedPage == 0)
                {
                    CurrentPage = LastPage;
                    RefreshPage();
                }
            }
        }

        #endregion

        #region Data Model Accessors

        /// <summary>
        /// Replaced with a new list in Undo and on insert rather than edited in place.
        /// </summary>
        List<GalleryRow> RowData { get; set; }

        #endregion
        
        #region Private Properties

        private int PageCount
        {
            get
            {
                // Zero-based index of the last thumbnail row: 7 images at 3 per row give (7-1)/3 =
                // 2.
                return (CurrentImageCount - 1) / ImagesPerRow;
            }
        }

        #endregion

        /// <summary>
        /// Index is the row's position among the group instances. Data is carried over only when
        /// rows are copied on insert.
        /// </summary>
        private class GalleryRow
        {
            public int Index { get; set; }

            public Synotec.Common.RowData Data { get; set; }
        }
    }
}
