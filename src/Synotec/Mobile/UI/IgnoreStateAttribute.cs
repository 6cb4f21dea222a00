using System;

namespace Synotec.Mobile.UI
{
    /// <summary>
    /// Marks the VElement as being incapable of projecting anything into screenstate
    /// </summary>
    public class IgnoreStateAttribute : Attribute
    {

    }
}
