/*
 * Base for widget templates; CustomizationLevel is kept out of JSON, so a JSON round trip does not
 * carry the level that ContentWidgetBase reports.
 */
using System;
using Newtonsoft.Json;

namespace Valnonex.Pandora.Contracts
{
	public abstract class ContentWidgetTemplateBase
	{
		public Guid Id { get; set; }

		public Guid TemplateId { get; set; }

		public string DataModelExtensions { get; set; }

		[JsonIgnore]
		public ContentWidget.CustomizationLevel CustomizationLevel { get; set; }
	}
}
