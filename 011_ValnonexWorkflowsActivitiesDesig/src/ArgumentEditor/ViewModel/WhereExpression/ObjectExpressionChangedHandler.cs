using Valnonex.Workflows.Activities.Common.Data;

namespace Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.WhereExpression
{
    /// <summary>
    /// Raised when the filter expression or its parameters change.
    /// </summary>
    public delegate void ObjectExpressionChangedHandler(object sender, ObjectExpression objectExpression);
}
