/*
 * Turns workflow argument values into short display text for one-way WPF bindings. Convert first
 * unwraps an InArgument. Literal expressions that hold an object reference list, one object
 * reference or an attribute reference are formatted from their stored value. Any other generic
 * expression, like every OutArgument, is rendered by WorkflowModelManager.GetArgumentExpression. A
 * bare list of object references gets a prefix picked by its first element's concrete type,
 * followed by up to four entries and the total count, and input matching none of these cases
 * yields null.
 */
using System;
using System.Activities;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Data;
using Valnonex.Workflows.Activities.Common.Data;
using Valnonex.Workflows.Activities.Design.ActivityEditors;

namespace Valnonex.Workflows.Activities.Design.Converters
{
    public class ArgumentToDisplayStringModelItemConverter : IValueConverter
    {
        /// <summary>
        /// Checks the value in a fixed order: InArgument, OutArgument, reference list, single
        /// reference, attribute reference. The first match decides the result, and string.Format
        /// with "{0}" relies on each reference type's own ToString for the text.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, global::System.Globalization.CultureInfo culture)
        {
            if (value != null && value is InArgument)
            {
                var arg = value as InArgument;
                if (arg.Expression is System.Activities.Expressions.Literal<IList<ObjectReference>>)
                {
                    // Only the first element is shown; an empty list shows nothing.
                    if (((System.Activities.Expressions.Literal<IList<ObjectReference>>)(arg.Expression)).Value.Count > 0 &&
                        ((System.Activities.Expressions.Literal<IList<ObjectReference>>)(arg.Expression)).Value[0] != null)
                        return string.Format("{0}", ((System.Activities.Expressions.Literal<IList<ObjectReference>>)(arg.Expression)).Value[0]);
                }
                else
                {
                    if (arg.Expression is System.Activities.Expressions.Literal<ObjectReference>)
                    {
                        if (((System.Activities.Expressions.Literal<ObjectReference>)(arg.Expression)).Value != null)
                        {
                            return string.Format("{0}", ((System.Activities.Expressions.Literal<ObjectReference>)(arg.Expression)).Value);
                        }
                    }
                    else
                    {
                        if (arg.Expression is System.Activities.Expressions.Literal<ObjectAttributeReference>)
                        {
                            if (((System.Activities.Expressions.Literal<ObjectAttributeReference>)(arg.Expression)).Value != null)
                            {
                                return string.Format("{0}", ((System.Activities.Expressions.Literal<ObjectAttributeReference>)(arg.Expression)).Value);
                            }
                        }
                        else
                        {
                            // Any other expression with a generic type, such as a typed value
                            // expression, is rendered as expression text; a null or non-generic
                            // expression falls through to null.
                            if (arg.Expression != null && arg.Expression.GetType().GetGenericArguments().Length > 0)
                            {
                                return new WorkflowModelManager().GetArgumentExpression(arg);
                            }
                        }
                    }
                }
                // Reached when the matched literal is empty or holds null, so the binding shows
                // nothing.
                return null;
            }
            else
            {
                if (value != null && value is OutArgument)
                {
                    // An OutArgument is never inspected here; its text comes entirely from the
                    // expression helper.
                    return new WorkflowModelManager().GetArgumentExpression(value as Argument);
                }
                else
                {
                    // Handles values that are not wrapped in an argument, such as a property
                    // holding the reference list directly.
                    if (value is IList<ObjectReference>)
                    {
                        var instance = value as IList<ObjectReference>;

                        if (instance.Any() == false) return null;

                        var firstInstance = instance[0];

                        if (firstInstance != null)
                        {
                            // The prefix comes from the first element only, and every later
                            // element is cast to that same type, so the list is expected to hold a
                            // single kind of reference.
                            if (firstInstance is StaticObjectReference)
                            {
                                string str = "Static:";
                                int counter = 0;
                                var boDValueList = value as IList<ObjectReference>;

                                foreach (var bodValue in boDValueList)
                                {
                                    str = String.Format("{0} {1};", str, ((StaticObjectReference)bodValue).DisplayString);
                                    counter++;
                                    // Example with five entries A to E: after D the text is
                                    // "Static: A; B; C; D;" and counter is 4, so the trailing
                                    // semicolon is cut and the result is "Static: A; B; C; D
                                    // (5)...". Four entries also get the count suffix, while three
                                    // or fewer return with the trailing semicolon kept.
                                    if (counter > 3)
                                    {
                                        return String.Format("{0} ({1})...", str.Remove(str.Length-1, 1), boDValueList.Count);
                                    }
                                }
                                return str;
                            }

                            if (firstInstance is DynamicObjectReference)
                            {
                                string str = "Dynamic:";
                                int counter = 0;

                                var boDValueList = value as IList<ObjectReference>;

                                foreach (var bodValue in boDValueList)
                                {
                                    // Shortens the base expression for display: "RelatedOwner"
                                    // becomes "Owner" by dropping the seven-letter prefix,
                                    // "Owner.ID" loses its last three characters, and anything
                                    // else is shown as is. Only one rule applies, so
                                    // "RelatedOwner.ID" becomes "Owner.ID".
                                    str = String.Format("{0} {1};", str, ((DynamicObjectReference)bodValue).BaseObjectExpression.StartsWith("Related") ? ((DynamicObjectReference)bodValue).BaseObjectExpression.Remove(0, 7) :
                                                                        ((DynamicObjectReference)bodValue).BaseObjectExpression.EndsWith(".ID") ? ((DynamicObjectReference)bodValue).BaseObjectExpression.Substring(0, ((DynamicObjectReference)bodValue).BaseObjectExpression.Length - 3) : ((DynamicObjectReference)bodValue).BaseObjectExpression);
                                    counter++;
                                    if (counter > 3)
                                    {
                                        return String.Format("{0} ({1})...", str.Remove(str.Length-1, 1), boDValueList.Count);
                                    }
                                }

                                return str;
                            }

                            if (firstInstance is InputVariableObjectReference)
                            {
                                string str = "Variable:";
                                int counter = 0;

                                var boDValueList = value as IList<ObjectReference>;
                                foreach (var bodValue in boDValueList)
                                {
                                    // Variable and expression references show their raw Expression
                                    // text instead of a display string.
                                    str = String.Format("{0} {1};", str, ((InputVariableObjectReference)bodValue).Expression);
                                    counter++;
                                    if (counter > 3)
                                    {
                                        return String.Format("{0} ({1})...", str.Remove(str.Length-1, 1), boDValueList.Count);
                                    }
                                }
                                return str;
                            }

                            if (firstInstance is ExpressionObjectReference)
                            {
                                string str = "Expression:";
                                int counter = 0;

                                var boDValueList = value as IList<ObjectReference>;

                                foreach (var bodValue in boDValueList)
                                {
                                    str = String.Format("{0} {1};", str, ((ExpressionObjectReference)bodValue).Expression);
                                    counter++;
                                    if (counter > 3)
                                    {
                                        return String.Format("{0} ({1})...", str.Remove(str.Length-1, 1), boDValueList.Count);
                                    }
                                }

                                return str;
                            }

                            // Any other reference subtype shows only the first element's text,
                            // whatever the list length.
                            return String.Format("{0}", firstInstance);
                        }
                    }
                    else
                    {
                        if (value is ObjectReference)
                        {
                            return String.Format("{0}", value);
                        }

                        if (value is ObjectAttributeReference)
                        {
                            return String.Format("{0}", value as ObjectAttributeReference);
                        }
                    }
                }
                // Also reached for a list whose first element is null and for any unrecognized
                // value type.
                return null;
            }
        }

        /// <summary>
        /// One-way only: a binding that writes back through this converter gets
        /// NotSupportedException.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, global::System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
