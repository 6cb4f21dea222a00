// Stand-in for TinyIoC (not served by any registry here): the container the program holds (AppConfig.IoC).
// Not TinyIoC's own code.

namespace TinyIoC
{
    /// <summary>
    /// The process-wide container; the program registers nothing in it and resolves nothing from it.
    /// </summary>
    public class TinyIoCContainer
    {
        public static TinyIoCContainer Current { get; } = new TinyIoCContainer();
    }
}
