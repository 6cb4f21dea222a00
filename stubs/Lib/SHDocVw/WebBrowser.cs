// Stand-in for SHDocVw (the Internet Explorer browser's COM interop; no browser engine here): the browser
// interface with its TitleChange event and that event's handler type, as the WebView control uses them.
// A plain .NET interface, not the COM one: the WPF WebBrowser's ActiveX object does not implement it, so a cast
// of that object to SHDocVw.WebBrowser gives null. Not Microsoft's interop code.
namespace SHDocVw
{
    /// <summary>Handles the browser's TitleChange event; Text is the document's new title.</summary>
    public delegate void DWebBrowserEvents2_TitleChangeEventHandler(string Text);

    /// <summary>The browser object: raises TitleChange when the shown document's title changes.</summary>
    public interface WebBrowser
    {
        event DWebBrowserEvents2_TitleChangeEventHandler TitleChange;
    }
}
