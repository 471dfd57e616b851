/*
 * Validates workflow designer expressions by driving an expression editor control from the
 * System.Activities presentation assembly through reflection. The static constructor looks up the
 * editor type, its parameterless constructor, a non-public static ValidateExpression method and
 * several properties, then creates one editor instance that every call reuses. Validate turns an
 * activity into text with GetExpressionText, copies the owner model item, expected type and text
 * onto that shared instance, runs the validation method and reads back the error flag and message.
 * Because the instance is shared state, each validation runs under one lock.
 */
using System;
using System.Activities;
using System.Activities.Expressions;
using System.Activities.Presentation.Model;
using System.Reflection;
using System.Windows.Markup;
using System.Diagnostics;

namespace Valnonex.Workflows.Activities.Design.Validation
{
    internal static class ActivityExpressionValidator
    {
        /// <summary>
        /// Serializes use of the single editor instance, so one caller's inputs can't be
        /// overwritten by another caller between setting them and reading the result.
        /// </summary>
        private static readonly object ValidateLockObject = new object();
        /// <summary>
        /// Set when the editor type can't be found in the assembly, in which case no members are
        /// looked up and Validate throws on every call.
        /// </summary>
        private static readonly bool ValidationDisabledType;
        /// <summary>
        /// Set when the type exists but has no public parameterless constructor; the reflected
        /// members then stay unset and Validate throws.
        /// </summary>
        private static readonly bool ValidationDisabledCtor;
        private static readonly object VisualBasicEditor;
        private static readonly MethodInfo ValidateMethod;
        private static readonly PropertyInfo OwnerActivityProperty;
        private static readonly PropertyInfo ExpressionTypeProperty;
        private static readonly PropertyInfo TextProperty;
        private static readonly PropertyInfo HasValidationError;
        private static readonly PropertyInfo ValidationErrorMessage;

        static ActivityExpressionValidator()
        {
            // The name to look up depends on the runtime probe below, and either name is resolved
            // in the assembly that holds ExpressionTextBox.
            string visualBasicTypeName = IsNet45OrNewer() ? "VisualBasicEditor" : "ExpressionTextBox";

            var visualBasicEditorType = typeof(System.Activities.Presentation.View.ExpressionTextBox).Assembly.GetType(
                    String.Format("System.Activities.Presentation.View.{0}", visualBasicTypeName));
            if (visualBasicEditorType == null)
            {
                ValidationDisabledType = true;
            }
            else
            {
                ConstructorInfo ctor = visualBasicEditorType.GetConstructor(Type.EmptyTypes);
                if (ctor == null)
                {
                    ValidationDisabledCtor = true;
                }
                else
                {
                    // The method is static and takes the editor as its argument, which is why it
                    // is later invoked with a null target.
                    ValidateMethod = visualBasicEditorType.GetMethod("ValidateExpression",
                        BindingFlags.NonPublic | BindingFlags.Static);
                    OwnerActivityProperty = visualBasicEditorType.GetProperty("OwnerActivity",
                        BindingFlags.Public | BindingFlags.Instance);
                    ExpressionTypeProperty = visualBasicEditorType.GetProperty("ExpressionType",
                        BindingFlags.Public | BindingFlags.Instance);
                    TextProperty = visualBasicEditorType.GetProperty("Text",
                        BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
                    HasValidationError = visualBasicEditorType.GetProperty("HasValidationError",
                        BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
                    ValidationErrorMessage = visualBasicEditorType.GetProperty("ValidationErrorMessage",
                        BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);

                    // The one instance created here is reused by every validation call.
                    VisualBasicEditor = ctor.Invoke(null);
                }
            }
        }

        /// <summary>
        /// Probes for a type by name without throwing, returning false when it can't be loaded.
        /// </summary>
        public static bool IsNet45OrNewer()
        {
            // .NET 4.5 changed internal API so we have to use another editor
            return Type.GetType("System.Reflection.ReflectionContext", throwOnError: false) != null;
        }

        /// <summary>
        /// A null or blank expression returns null without touching the editor, so empty
        /// expressions count as having no error.
        /// </summary>
        public static string Validate(ModelItem modelItem, Type expressionType, ActivityWithResult expression)
        {
            var expressionText = GetExpressionText(expression);
            if (string.IsNullOrWhiteSpace(expressionText))
                return null;
            return Validate(modelItem, expressionType, expressionText);
        }

        public static string Validate(ModelItem modelItem, Type expressionType, string expressionText)
        {
            // Both flags are fixed once by the static constructor, so this failure repeats on
            // every call instead of being retried.
            if (ValidationDisabledType)
            {
                Debug.WriteLine("ActivityExpressionValidator: VisualBasicEditor type not found. Validation disabled.");
                throw new Exception("ActivityExpressionValidator: VisualBasicEditor type not found. Validation disabled.");
            }

            if (ValidationDisabledCtor)
            {
                Debug.WriteLine("ActivityExpressionValidator: VisualBasicEditor ctor not found. Validation disabled.");
                throw new Exception("ActivityExpressionValidator: VisualBasicEditor ctor not found. Validation disabled.");
            }

            lock (ValidateLockObject)
            {
                string message = null;
                // All three inputs must be set before the validation method runs, since it reads
                // them from the shared instance.
                OwnerActivityProperty.SetValue(VisualBasicEditor, modelItem, null);
                ExpressionTypeProperty.SetValue(VisualBasicEditor, expressionType, null);
                TextProperty.SetValue(VisualBasicEditor, expressionText, null);

                ValidateMethod.Invoke(null, new[] { VisualBasicEditor });
                // Returns null when validation reports no error, otherwise the editor's error
                // message.
                bool validationHasError = ((bool)HasValidationError.GetValue(VisualBasicEditor, null));
                if (validationHasError)
                {
                    message = (string)ValidationErrorMessage.GetValue(VisualBasicEditor, null);
                }

                return message;
            }
        }

        /// <summary>
        /// Converts an activity to editor text through its value serializer, returning null when
        /// there is no serializer or it produces no text.
        /// </summary>
        public static string GetExpressionText(ActivityWithResult expression)
        {
            if (expression == null)
                return null;

            var type = (expression).GetType();

            //Get expression value serializer using a type converter (so XAML is not used)
            var valueSerializer = ValueSerializer.GetSerializerFor(type);

            if (valueSerializer != null)
            {
                var expressionText = valueSerializer.ConvertToString(expression, null);
                if (expressionText != null)
                {
                    // Removes every square bracket, not just the outer pair; for example a
                    // serialized "[x + 1]" becomes "x + 1".
                    string val = expressionText.Replace("[", string.Empty).Replace("]", string.Empty);

                    // For a string Literal the text is quoted, so a serialized "[hello]" becomes
                    // "\"hello\"" and the editor checks it as a string literal.
                    if (type.GetGenericTypeDefinition() == typeof(Literal<>) &&
                        type.GetGenericArguments()[0] == typeof(string))
                    {
                        //include quotation marks by default for editor validation
                        val = string.Format("\"{0}\"", val);
                    }

                    return val;
                }
            }

            return null;
        }
    }
}
