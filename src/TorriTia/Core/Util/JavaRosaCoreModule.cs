/*
 * Module implementation whose registration step performs no work.
 */
namespace TorriTia.Core.Util
{
    using TorriTia.Core.Api;

    public class JavaRosaCoreModule : IModule
    {
        public virtual void RegisterModule()
        {
        }
    }
}
