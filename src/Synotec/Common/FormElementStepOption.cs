/*
 * Describes one choice in a form step: where it leads, its result and target, a Days offset, texts
 * and an optional reassignment.
 */
namespace Synotec.Common
{
    public class FormElementStepOption
    {
        public string NextStep { get; set; }
        public string Result { get; set; }
        public string Target { get; set; }
        public double Days { get; set; } //Can be -1(specific datetime), 0(now), 0.5(halfday), 1(one day)

        public string Desc { get; set; }
        public string Info { get; set; }

        public string ReassignTo { get; set; }
    }
}
