/*
 * Page model for a filter editor. It has add, apply and clear buttons and a dynamic layout of
 * filter rows. Each row offers a header picker, a type picker, a value entry and a remove button,
 * where the value entry is either a multi-picker or a text box. Every property is a plain get/set
 * over a backing field, so it holds whatever element is assigned, including null, with no checks.
 */
using System;
using Synotec.Mobile.UI;

namespace Synotec.Mobile.Presenters
{
    public class FilterVPage : VPage
    {
        private VButton addBtnField;
        public VButton AddBtn
        {
            get
            {
                return addBtnField;
            }
            set
            {
                addBtnField = value;
            }
        }

        private VButton applyBtnField;
        public VButton ApplyBtn
        {
            get
            {
                return applyBtnField;
            }
            set
            {
                applyBtnField = value;
            }
        }

        private VButton clearBtnField;
        public VButton ClearBtn
        {
            get
            {
                return clearBtnField;
            }
            set
            {
                clearBtnField = value;
            }
        }


        /// <summary>
        /// Container for the filter rows. Its child type is fixed to VFilterLine, so every row
        /// exposes the pickers, value box and remove button declared below.
        /// </summary>
        private VDynamicLayout<VFilterLine> filterLinesField;
        public VDynamicLayout<VFilterLine> FilterLines
        {
            get
            {
                return filterLinesField;
            }
            set
            {
                filterLinesField = value;
            }
        }
    }


    /// <summary>
    /// One filter row, laid out as a VLayout. Its value can be entered through either ValuePckr or
    /// ValueBox, and FocusValuePicker picks between them by visibility.
    /// </summary>
    public class VFilterLine : VLayout
    {
        private VPicker headerPckrField;
        public VPicker HeaderPckr
        {
            get
            {
                return headerPckrField;
            }
            set
            {
                headerPckrField = value;
            }
        }

        private VPicker typePckrField;
        public VPicker TypePckr
        {
            get
            {
                return typePckrField;
            }
            set
            {
                typePckrField = value;
            }
        }

        private VMultiPicker valuePckrField;
        public VMultiPicker ValuePckr
        {
            get
            {
                return valuePckrField;
            }
            set
            {
                valuePckrField = value;
            }
        }

        private VTextBox valueBoxField;
        public VTextBox ValueBox
        {
            get
            {
                return valueBoxField;
            }
            set
            {
                valueBoxField = value;
            }
        }


        private VButton removeBtnField;
        public VButton RemoveBtn
        {
            get
            {
                return removeBtnField;
            }
            set
            {
                removeBtnField = value;
            }
        }

        /// <summary>
        /// Position number stored on the row. Nothing in this class sets or adjusts it when rows
        /// are added or removed, so whoever builds the rows must keep it current.
        /// </summary>
        private int indexField;
        public int Index
        {
            get
            {
                return indexField;
            }
            set
            {
                indexField = value;
            }
        }

        /// <summary>
        /// Puts the focus on the line's value: the picker when it shows, else the box.
        /// </summary>
        public void FocusValuePicker()
        {
            // Only the picker's Visible flag decides the target. When the picker is hidden, the
            // box gets focus even if it is hidden too. Both ValuePckr and ValueBox must be
            // assigned before this is called.
            if (ValuePckr.Visible) ValuePckr.Focus();
            else ValueBox.Focus();
        }
    }
}
