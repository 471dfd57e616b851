/*
 * Creates an XmlWriter over a StringBuilder and uses reflection on non-public members to set the
 * inner writer's encoding field to settings.Encoding. The class is obsolete as an error, so any
 * use fails to compile.
 */
using System;
using System.Data;
using System.Text;
using System.Reflection;
using System.IO;
using System.Xml;


namespace Valnonex.CUSTUtility.Core
{
	[Obsolete("Please use class CommonUtils instead.", true)]
	public static class XmlUtils
	{
		public static XmlWriter XmlWriterWithEncoding(StringBuilder stringBuilder, XmlWriterSettings settings)
		{
			XmlWriter xmlWriter = XmlWriter.Create(stringBuilder, settings);

			PropertyInfo innerWriterPropertyInfo = xmlWriter.GetType().GetProperty("InnerWriter",
				BindingFlags.Instance | BindingFlags.NonPublic);

			// GetProperty and GetField return null when the member is absent, and the next call
			// then throws NullReferenceException.
			XmlWriter innerWriter = (XmlWriter)innerWriterPropertyInfo.GetValue(xmlWriter, null);
			FieldInfo encodingFieldInfo = innerWriter.GetType().GetField("encoding",
				BindingFlags.Instance | BindingFlags.NonPublic);
			encodingFieldInfo.SetValue(innerWriter, settings.Encoding);

			return xmlWriter;
		}
	}
}
