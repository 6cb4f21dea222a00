/*
 * Option sets for screen designs: control kinds per screen type, data-source binding, hour format,
 * icon sets, interactions, alignment, text decoration, design events, field layout, sizes, style
 * targets, screen types and system icons. No member sets a value, so each member's integer is its
 * position counted from 0. Reordering or inserting members shifts every later number.
 */
namespace Synotec.Common.ServiceModel.Screens
{
    /// <summary>
    /// The control-type enums use lower-case member names, so ToString returns text such as
    /// "titleBar" exactly as written.
    /// </summary>
    public enum DetailDesignControlType
    {
        titleBar,
        sectionHeader,
        detailLine
    }

    public enum FormDesignControlType
    {
        inputText,
        inputNumeric,
        inputDate,
        inputMedia,
        inputGalleryMedia,
        inputLocation,
        inputChoices,
        inputHidden,
        inputAutoNumber,
        inputDataSource,
        inputBarcode,
        inputNFC,
        inputSketch,
        inputStep,
        inputAction,
        inputFile,
        inputRest,
        section,
        group,
        tableWidget,
        tableSection,
        galleryWidget,
        gallerySection,
        endgroup,
        titleBar,
        inputTask,
        inputChecklist,
        inputChecklistItem,
        inputGeolist,
        inputGeolistItem
    }

    /// <summary>
    /// Same members and order as FormElementBindType in Synotec.Common (None 0, Upsert 1, Delete
    /// 2); the types are distinct, so converting between them needs a cast.
    /// </summary>
    public enum FormDesignDataSourceBindType
    {
        None,
        Upsert,
        Delete
    }

    /// <summary>
    /// Hours12 is 0 and is therefore the default.
    /// </summary>
    public enum HourFormat
    {
        Hours12,
        Hours24
    }

    public enum IconBoardControlType
    {
        titleBar,
        iconItem,
        trayItem
    }

    public enum IconSet
    {
        Default,
        Color,
        ColorCute,
        ColorDrawn,
        IOSFilled,
        IOSOutline,
        Lollipop,
        OfficeLarge,
        ColorPastel,
        Win8,
        Win10
    }

    /// <summary>
    /// Members 0 (None) to 22 (CallWebService) come first, and Super (23) and CheckBoxList (24)
    /// follow them.
    /// </summary>
    public enum InteractionType
    {
        None,
        Dialer,
        OpenWeb,
        OpenDoc,
        OpenScreen,
        OpenURLInApp,
        OpenEntry,
        OpenTask,
        CreateSMS,
        CreateEmail,
        ShowMapCoords,
        ShowMapAddress,
        RefreshScreen,
        PrintFormEntry,
        ForceSync,
        JumpPage,
        UploadForm,
        UploadAndPrintForm,
        ExitNoSave,
        ExitSave,
        GeocodeAddress,
        Dialog,
        CallWebService,
        // How a form's choice question is shown: option buttons (Super) or a list of check boxes.
        Super,
        CheckBoxList
    }

    public enum ListingDesignControlType
    {
        titleBar,
        filterBar,
        rowLine
    }

    public enum MappingDesignControlType
    {
        titleBar,
        filterBar,
        mapPin
    }

    /// <summary>
    /// TopRight is listed first, so it is the default alignment, not TopLeft.
    /// </summary>
    public enum ScreenDesignAlignment
    {
        TopRight,
        TopLeft,
        TopCenter,
        MiddleRight,
        MiddleLeft,
        MiddleCenter,
        BottomRight,
        BottomLeft,
        BottomCenter
    }

    public enum ScreenDesignDecor
    {
        Normal,
        Italic,
        Bold
    }

    public enum ScreenDesignEvent
    {
        OnLoad,
        OnCondition
    }

    public enum ScreenDesignFieldLayout
    {
        Vert,
        Horiz,
        HorizTabOnly
    }

    /// <summary>
    /// Medium is 0, so an unset size reads as Medium rather than Small.
    /// </summary>
    public enum ScreenDesignSize
    {
        Medium,
        Small,
        Large
    }

    public enum ScreenDesignStyleTarget
    {
        Background,
        Foreground
    }

    /// <summary>
    /// SearchResults is 7 and SearchCode is 8.
    /// </summary>
    public enum ScreenType
    {
        Form,
        Listing,
        Detail,
        IconBoard,
        Mapping,
        FormDescription,
        SharedForm,
        // Screens that show what a search or a scanned code found.
        SearchResults,
        SearchCode
    }

    /// <summary>
    /// AnnoText is 21, and AnnoN has value N + 21. For example, Anno1 is 22 and Anno20 is 41.
    /// </summary>
    public enum SystemIcon
    {
        Form,
        List,
        Documents,
        Flag,
        History,
        Settings,
        Info,
        Back,
        ArrowLeft,
        ArrowRight,
        Filter,
        Stop,
        CheckboxSelected,
        CheckboxEmpty,
        NotFound,
        Loading,
        Forward,
        PageFirst,
        PagePrevious,
        PageNext,
        PageLast,
        AnnoText,
        Anno1,
        Anno2,
        Anno3,
        Anno4,
        Anno5,
        Anno6,
        Anno7,
        Anno8,
        Anno9,
        Anno10,
        Anno11,
        Anno12,
        Anno13,
        Anno14,
        Anno15,
        Anno16,
        Anno17,
        Anno18,
        Anno19,
        Anno20
    }
}
