/*
 * Plain data holder pairing a string key with a form answer.
 */
using Synotec.Mobile.Models;

namespace Synotec.Mobile.Workers
{
    public class GlobalValBind
    {
        public string Key { get; set; }
        public FormAnswer Answer { get; set; }
    }
}
