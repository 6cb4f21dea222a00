namespace Synotec.Mobile.UI
{
    /// <summary>
    /// A dynamic list of elements; UIPath indexes its children.
    /// </summary>
    public class VDynamicList<T> : VDynamicLayout<T> where T : VElement
    {
    }

    /// <summary>
    /// A dynamic list drawn without a frame around its rows.
    /// </summary>
    public class VDynamicFramelessList<T> : VDynamicLayout<T> where T : VElement
    {
    }

    /// <summary>
    /// A dynamic list whose rows pair a T element with a T2 element.
    /// </summary>
    public class VDynamicDoubleList<T, T2> : VDynamicLayout<T> where T : VElement where T2 : VElement
    {
    }
}
