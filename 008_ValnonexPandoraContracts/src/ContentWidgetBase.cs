/*
 * Defines the content widget contract family: ContentWidgetBase holds the identity, template,
 * audience, personalization and help settings every widget inherits, and ContentWidgetCustom and
 * ContentWidgetLandingPage fix their WidgetType in their constructors. CustomizationLevel is read
 * through the template rather than stored. ContentWidgetInfo sets no WidgetType itself, so it
 * keeps whatever is assigned.
 */
using System;
using Valnonex.Contracts.Common.Security;
using Valnonex.Pandora.Contracts.ContentWidget;
using Newtonsoft.Json;

namespace Valnonex.Pandora.Contracts
{
	public abstract class ContentWidgetBase
	{
		public Guid Id { get; set; }

		public string Name { get; set; }

		public string Description { get; set; }

		/// <summary>
		/// The declared type is abstract, which the default JSON deserializer cannot instantiate,
		/// so serialization of this property goes through the named converter.
		/// </summary>
		[JsonConverter(typeof(ContentWidgetTemplateBaseConverter))]
		public ContentWidgetTemplateBase Template { get; set; }

		public bool System { get; set; }

		public bool Enabled { get; set; }

		/// <summary>
		/// Not serialized, and initialized here so a new widget has a non-null Audience until
		/// something replaces it.
		/// </summary>
		[JsonIgnore]
		public AudienceInfo Audience { get; set; } = new AudienceInfo();

		public bool VisibleByCondition { get; set; }

		public Guid Tag { get; set; }

		public ContentWidgetType WidgetType { get; set; }

		/// <summary>
		/// Falls back to Original when Template is null; otherwise mirrors the template's own
		/// level, which is itself excluded from JSON.
		/// </summary>
		public CustomizationLevel CustomizationLevel => Template?.CustomizationLevel ?? CustomizationLevel.Original;  

		public string Applications { get; set; }

		public bool EnablePersonalization { get; set; }

        public bool IgnoreWorkspace { get; set; }

        public int HelpSourceType { get; set; }

        public string HelpValue { get; set; }
    }

	public class ContentWidgetCustom : ContentWidgetBase
	{
		public ContentWidgetCustom()
		{
			WidgetType = ContentWidgetType.CustomWidget;
		}
		public Guid ControlDescriptorId { get; set; }
		public string Title { get; set; }

    }

	public class ContentWidgetEmail : ContentWidgetDocumentTemplate
	{
	    public bool UseInvariantCulture { get; set; }
		public Guid Signature { get; set; }

		public Guid? EmailConfiguration { get; set; }

		public string ExpressionEmailConfiguration { get; set; }
	}

	public class ContentWidgetEmailProperty
	{
		public string Name { get; set; }

		public string Description { get; set; }

		public bool IsArray { get; set; }

		public bool IsRequired { get; set; }

		/// <summary>
		/// The attribute only declares -1 for serializers and designers; a freshly constructed
		/// instance still has Type 0.
		/// </summary>
		[System.ComponentModel.DefaultValue(-1)]
		public int Type { get; set; }

		public string EntityName { get; set; }
	}

	public class ContentWidgetInfo : ContentWidgetBase
	{
		public string ViewUrl { get; set; }

		public string Controller { get; set; }

		public int Priority { get; set; }

		public int Purpose { get; set; }

		public string VisibilityCondition { get; set; }

		public string Entity { get; set; }

		public string EntityDisplayName { get; set; }

		public string EntityIcon { get; set; }

		public string EntityColor { get; set; }

		public int AddActionPosition { get; set; }

		public bool CanDelete { get; set; }

		public string IconAdd { get; set; }

		public bool ShowOwnership { get; set; }

		public bool ShowAsWizard { get; set; }

        public bool HideHeaderTitle { get; set; }

		public bool NotUseInCreateEditPurposes { get; set; }

	    public bool ActivateContextInGlobalSearchByDefault { get; set; }

		public bool MergeDisabled { get; set; }

		public Guid DataQueryId { get; set; }

		public string FilterExpression { get; set; }

		public ContentWidgetEntity[] Entities { get; set; }
	}

	public class ContentWidgetLandingPage : ContentWidgetBase
	{
		public ContentWidgetLandingPage()
		{
			WidgetType = ContentWidgetType.LandingPage;
		}
	}
}
