/*
 * Reflection-based extension that renders an object as its type name followed by one "Name:value"
 * line per public property, silently skipping properties whose getter throws.
 */
using System.Text;

namespace Valnonex.ServiceRepository.BizLogic.Components
{
    public static class ToStringHelper
    {
		public static string PropertiesToString(this object instance)
		{
			var type = instance.GetType();
			var res = new StringBuilder(string.Format("{0} : {{", type.Name));
			
			foreach (var prop in type.GetProperties())
			{
				try
				{
					res.AppendFormat("{0}:{1}", prop.Name, prop.GetValue(instance, null));
					res.AppendLine();
				}
				catch
				{
				}
			}

			res.Append('}');
			return res.ToString();
		}
    }
}
