// Stand-in for TinyIoC (not served by any registry here): the type of the container AppConfig.IoC names.
// Not TinyIoC's own code.

namespace TinyIoC
{
    /// <summary>
    /// The container type; the program registers nothing in one and resolves nothing from one.
    /// </summary>
    public class TinyIoCContainer
    {
    }
}
