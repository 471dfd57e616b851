/*
 * Builds Windows Workflow argument and variable types and instances by reflection from a runtime
 * Type. This lets callers that know the value type only at runtime create InArgument and
 * OutArgument objects backed by Visual Basic expressions. The class also reads display text back
 * out of an argument's expression, and reaches into the designer's model tree to get a model
 * item's EditingContext. It holds no state, so each method works only from its parameters.
 */
using System;
using System.Activities;
using System.Activities.Presentation;
using System.Activities.Presentation.Model;
using System.Activities.Expressions;
using System.Linq;
using System.Reflection;

using Microsoft.VisualBasic.Activities;

namespace Valnonex.Workflows.Activities.Design
{
	public class WorkflowModelManager
	{
		public Type GetVariableType(Type valueType)
		{
			// For example, typeof(int) gives Variable<int>.
			if (valueType == null) return null;
			return typeof(Variable<>).MakeGenericType(valueType);
		}

		/// <summary>
		/// For "x" and typeof(string) this builds new OutArgument&lt;string&gt;(new
		/// VisualBasicReference&lt;string&gt;("x")) through the
		/// OutArgument&lt;T&gt;(Activity&lt;Location&lt;T&gt;&gt;) constructor. A null type throws
		/// from MakeGenericType.
		/// </summary>
		public OutArgument GetOutArgumentInstanceForVariable(string variableName, Type variableValueType)
		{
			var referenceVisualBasic = typeof(VisualBasicReference<>).MakeGenericType(variableValueType);
			var genericArgumentType = typeof(OutArgument<>).MakeGenericType(variableValueType);
			var baseType = typeof(Location<>).MakeGenericType(variableValueType);
			var baseActivityType = typeof(Activity<>).MakeGenericType(baseType);

			var visualBasicReferenceCtorInfo = referenceVisualBasic.GetConstructor(new[] { typeof(string) });
			var genericArgumentCtorInfo = genericArgumentType.GetConstructor(new[] { baseActivityType });

			var visualBasicReferenceObject =
				visualBasicReferenceCtorInfo.Invoke(new object[] { variableName });

			var argumentInstance =
				(OutArgument)genericArgumentCtorInfo.Invoke(new[] { visualBasicReferenceObject });

			return argumentInstance;
		}

		/// <summary>
		/// This is the input counterpart, new InArgument&lt;T&gt;(new
		/// VisualBasicValue&lt;T&gt;(variableName)): the text is evaluated as a value rather than
		/// bound as a location.
		/// </summary>
		public InArgument GetInArgumentInstanceByVariable(string variableName, Type variableValueType)
		{
			var genericArgumentType = typeof(InArgument<>);
			var newGenericArgumentType = genericArgumentType.MakeGenericType(variableValueType);

			var baseActivityType = typeof(Activity<>).MakeGenericType(variableValueType);
			var sourceExpressionType = typeof(VisualBasicValue<>).MakeGenericType(variableValueType);
			var sourceExpressionCtorInfo = sourceExpressionType.GetConstructor(new[] { typeof(string) });
			var sourceExpressionInstance = sourceExpressionCtorInfo.Invoke(new object[] { variableName });

			var newGenericArgumentCtorInfo = newGenericArgumentType.GetConstructor(new[] { baseActivityType });
			var inArgumentInstance = (InArgument)newGenericArgumentCtorInfo.Invoke(new object[] { sourceExpressionInstance });

			return inArgumentInstance;
		}

		public Type GetInArgumentType(Type baseValueType)
		{
			// There is no null check here, so a null baseValueType throws from MakeGenericType.
			Type genericArgumentType = typeof(InArgument<>);
			Type inArgumentType = genericArgumentType.MakeGenericType(baseValueType);

			return inArgumentType;
		}

		public EditingContext GetEditingContext(ModelItem activityModelItem)
		{
			// ModelTreeManager is read through the IModelTreeItem interface, resolved by its
			// assembly-qualified name, and then its non-public Context property is read. If either
			// lookup returns null, the following GetValue call throws.
			var modelTreeManagerType = Type.GetType("System.Activities.Presentation.Model.IModelTreeItem, System.Activities.Presentation, Version=4.0.0.0, Culture=neutral, PublicKeyToken=31bf3856ad364e35");
			var modelTreeManagerProperty = modelTreeManagerType.GetProperties().FirstOrDefault(e => e.Name == "ModelTreeManager");
			var modelTreeManagerPropertyInstance = (ModelTreeManager)modelTreeManagerProperty.GetValue(activityModelItem, null);
			var contextType = typeof(ModelTreeManager).GetProperties(BindingFlags.Instance | BindingFlags.NonPublic)
				.FirstOrDefault(e => e.Name == "Context");

			var contextTypePropertyInstance = (EditingContext)contextType.GetValue(modelTreeManagerPropertyInstance);

			return contextTypePropertyInstance;
		}

		public string GetArgumentExpression(Argument argument)
		{
			// Only expressions of a generic type are handled; a missing argument, a missing
			// expression or a non-generic expression returns null.
			if (argument != null && argument.Expression != null && argument.Expression.GetType().GetGenericArguments().Length > 0)
			{
                // The expression type becomes T and its first generic argument becomes K, for
                // example GetDisplayName<VisualBasicValue<int>, int>. The method is static, so
                // Invoke takes a null target.
                var genericMethod = GetType().GetMethod("GetDisplayName").MakeGenericMethod(argument.Expression.GetType(), argument.Expression.GetType().GetGenericArguments()[0]);
				string expressionText = (string)genericMethod.Invoke(null, new object[] { argument.Expression });

				return expressionText;
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// Visual Basic references and values return their raw expression text. A string literal is
		/// wrapped in quotes, so abc becomes "abc". Any other literal uses ToString, so 5 becomes
		/// 5. A null literal or any other expression type gives null.
		/// </summary>
		public static string GetDisplayName<T, K>(T expression)
		{
			if (expression is VisualBasicReference<K>)
			{
				return (expression as VisualBasicReference<K>).ExpressionText;
			}
			else if (expression is VisualBasicValue<K>)
			{
				return (expression as VisualBasicValue<K>).ExpressionText;
			}
			else if (expression is Literal<K>)
			{
				object text = (expression as Literal<K>).Value;

				if (text == null)
				{
					return null;
				}

				if (text is String)
				{
					return String.Format("\"{0}\"", text);
				}
				else
				{
					return text.ToString();
				}
			}
			return null;
		}
	}
}
