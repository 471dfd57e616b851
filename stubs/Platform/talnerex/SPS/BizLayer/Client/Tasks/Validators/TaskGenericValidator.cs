// Stand-in for the application platform: checks a generic action before it runs.
using System;

namespace talnerex.SPS.BizLayer.Client.Tasks.Validators
{
    public class TaskGenericValidator
    {
        /// <summary>Throws <see cref="TaskValidationException"/> when the task may not run; the base checks it has a context.</summary>
        public virtual void Validate(Task task)
        {
            if (task == null) throw new ArgumentNullException(nameof(task));
            if (task.DataContext == null)
                throw new TaskValidationException("The task has no data context.");
        }
    }
}
