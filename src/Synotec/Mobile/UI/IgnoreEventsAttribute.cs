using System;

namespace Synotec.Mobile.UI
{
    /// <summary>
    /// Marks the VElement as having no need to generate events on it's state change
    /// </summary>
    public class IgnoreEventsAttribute : Attribute
    {
    }
}
