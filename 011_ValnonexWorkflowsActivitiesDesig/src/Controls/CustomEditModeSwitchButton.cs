using System.Windows.Controls;

namespace Valnonex.Workflows.Activities.Design.Controls
{
    /// <summary>
    /// Button in the property grid that chooses how a text property is edited ("StringEditor" or
    /// the variable/expression browser). The last choice is kept for the editor that opens next.
    /// </summary>
    public class CustomEditModeSwitchButton : Button
    {
        public static object LastCommandParameter { get; private set; }

        protected override void OnClick()
        {
            LastCommandParameter = CommandParameter;
            base.OnClick();
        }
    }
}
