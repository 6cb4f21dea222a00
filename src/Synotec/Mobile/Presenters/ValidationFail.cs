/*
 * Records one failed check: the question's form index, its text and the error message.
 */
using System;
using TorriTia.Core.Model;

namespace Synotec.Mobile.Presenters
{
    public class ValidationFail
    {
        public FormIndex Index { get; set; }
        public string QuestionText { get; set; }
        public string ErrorMessage { get; set; }
    }
}
