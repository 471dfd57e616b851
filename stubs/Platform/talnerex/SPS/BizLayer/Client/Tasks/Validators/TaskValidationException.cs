// Stand-in for the application platform: the refusal of a task validator, with its messages.
using System;
using System.Collections.Generic;

namespace talnerex.SPS.BizLayer.Client.Tasks.Validators
{
    public class TaskValidationException : Exception
    {
        public TaskValidationException(string title) : base(title)
        {
        }

        public List<string> ErrorMessages { get; } = new List<string>();

        public override string Message => ErrorMessages.Count == 0 ? base.Message : base.Message + ": " + string.Join("; ", ErrorMessages);
    }
}
