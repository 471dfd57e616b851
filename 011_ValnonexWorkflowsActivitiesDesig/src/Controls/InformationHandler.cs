using System;

namespace Valnonex.Workflows.Activities.Design.Controls
{
    public enum InformationTypeEnum
    {
        Information,
        Warning,
        Error
    }

    /// <summary>
    /// What the editors' information bar shows: a message and its kind.
    /// </summary>
    public class InformationBarViewModel
    {
        public bool DisplayError { get; set; }

        public string InformationShortMessage { get; set; }

        public InformationTypeEnum InfoType { get; set; }
    }

    /// <summary>
    /// Passes messages from view models and service clients to the information bar of the open
    /// editor. Publishing null clears the bar.
    /// </summary>
    public class InformationHandler
    {
        public static InformationHandler Instance { get; } = new InformationHandler();

        public event Action<InformationBarViewModel> InformationPublished;

        public InformationBarViewModel Current { get; private set; }

        public void Publish(InformationBarViewModel information)
        {
            Current = information;
            InformationPublished?.Invoke(information);
        }
    }
}
