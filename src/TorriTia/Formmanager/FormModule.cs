/*
 * Implements IModule with an empty RegisterModule, so registering it has no effect.
 */
using TorriTia.Core.Api;

namespace TorriTia.Formmanager
{
    public class FormModule : IModule
    {
        public virtual void RegisterModule()
        {
        }
    }
}
