#pragma warning disable 1591

namespace Valnonex.Pandora.Contracts {
    
    
    /// <summary>
    /// Stellt einen Widget Template-Fragment Datensatz bereit.
    /// </summary>
    public partial class ContentWidgetTemplateInfo : Valnonex.Pandora.Contracts.ContentWidgetTemplateBase {
        
        
        /// <summary>
        /// Ruft die Liste der WidgetView-Fragment ab.
        /// </summary>
        /// <value>
        /// Liste
        /// </value>
        public System.Collections.Generic.IEnumerable<ContentWidgetViewInfo> Views { get; set; }
        
        /// <summary>
        /// Ruft die Liste der WidgetTemplateInfo-Fragment ab.
        /// </summary>
        /// <value>
        /// Liste
        /// </value>
        public Valnonex.Pandora.Contracts.Internationalization.LocalizationInfoItem[] Translations { get; set; }
        
        /// <summary>
        /// Ruft die Liste der Übersetzungen für die Eigenschaften des Templates ab.
        /// </summary>
        /// <value>
        /// Liste
        /// </value>
        public Valnonex.Pandora.Contracts.Internationalization.LocalizationString[] Localizations { get; set; }
        
        /// <summary>
        /// Ruft WidgetType-eigenschaft ab oder legt ste fest.
        /// </summary>
        [global::System.ComponentModel.DefaultValueAttribute(-1)]
        public ContentWidgetType WidgetType { get; set; }
        
        /// <summary>
        /// Ruft WidgetId-eigenschaft ab oder legt ste fest.
        /// </summary>
        public System.Guid WidgetId { get; set; }
        
        /// <summary>
        /// Ruft die Liste der Übersetzungen für die Felder der Views des Templates ab.
        /// </summary>
        /// <value>
        /// Liste
        /// </value>
        public Valnonex.Pandora.Contracts.Internationalization.LocalizationInfoItem[] ViewLocalizations { get; set; }
        
        /// <summary>
        /// Returns  a list of views for this template and their customizations's metadata.
        /// </summary>
        public TemplateViewCustomization[] Customizations { get; set; }
        
        /// <summary>
        /// Returns  a list of view for this template and their customizations's metadata.
        /// </summary>
        public TemplateCustomization[] TemplateCustomizations { get; set; }
        
        /// <summary>
        /// Ruft die deserialisierten Nicht Sichtbaren Controls ab oder legt diese fest.
        /// </summary>
        /// OBSOLETE Use only for backward compatibility with a very old version of the designer (Angular1)
        public LayoutItem NonVisualControls { get; set; }
        
        /// <summary>
        /// Ruft die Liste alle Widgets/Views des Templates ab.
        /// </summary>
        /// <value>
        /// Liste
        /// </value>
        [global::Newtonsoft.Json.JsonIgnoreAttribute()]
        public System.Guid[] AffectedWidgets { get; set; }
        
        [global::Newtonsoft.Json.JsonIgnoreAttribute()]
        public ContentWidgetTemplateInfo.ContentWidgetTemplateInfoKey Key {
            get {
                return new ContentWidgetTemplateInfo.ContentWidgetTemplateInfoKey(this);
            }
        }
        
        public partial struct ContentWidgetTemplateInfoKey {
            
            public System.Guid Id { get; }
            
            public string Json { get; }
            
            public string DataModel { get; }
            
            public override int GetHashCode() {
                return this.Id.GetHashCode() ^ (((object)(this.Json)) == null ? 0 : this.Json.GetHashCode()) ^ (((object)(this.DataModel)) == null ? 0 : this.DataModel.GetHashCode());
            }
            
            public override bool Equals(object obj) {
                if ((obj is ContentWidgetTemplateInfo.ContentWidgetTemplateInfoKey)) {
                    ContentWidgetTemplateInfo.ContentWidgetTemplateInfoKey other = ((ContentWidgetTemplateInfo.ContentWidgetTemplateInfoKey)(obj));
                    return (this.Id.Equals(other.Id) && string.Equals(this.Json, other.Json) 
                                && string.Equals(this.DataModel, other.DataModel));
                }
                return false;
            }
        }
    }
    
    /// <summary>
    /// Stellt einen Widget-Template- Daten-Transformations Datensatz bereit.
    /// </summary>
    public class ContentWidgetTemplateTransformation : Valnonex.Pandora.Contracts.ContentWidgetTemplateBase {
        
        /// <summary>
        /// Ruft die Liste der WidgetView-Transformations ab.
        /// </summary>
        /// <value>
        /// Liste
        /// </value>
        public ContentWidgetViewTransformation[] Views { get; set; }
        
        /// <summary>
        /// Ruft die NonVisualTemplate-Eigenschaft ab oder legt diese fest.
        /// </summary>
        public string NonVisualTemplate { get; set; }
    }
    
    /// <summary>
    /// Stellt die Basisklasse für Widgets/Views dar.
    /// </summary>
    public abstract class ContentWidgetViewBase : Valnonex.Pandora.Contracts.Licensing.ILicensedItem {
        
        /// <summary>
        /// Ruft die View-Id ab oder legt diese fest.
        /// </summary>
        public System.Guid Id { get; set; }
        
        /// <summary>
        /// Ruft den View Titel ab oder legt diesen fest.
        /// </summary>
        public string Title { get; set; }
        
        /// <summary>
        /// Ruft den View Header ab oder legt diesen fest.
        /// </summary>
        public string Header { get; set; }
        
        /// <summary>
        /// Ruft die View Beschreibung ab oder legt diese fest.
        /// </summary>
        public string Description { get; set; }
        
        /// <summary>
        /// Ruft den View Typ ab oder legt diesen fest.
        /// </summary>
        public int Type { get; set; }
        
        /// <summary>
        /// Ruft den View Positions-Index ab oder legt diesen fest. null ist nicht erlaubt.
        /// </summary>
        [global::System.ComponentModel.DefaultValueAttribute(-1)]
        public int Position { get; set; }
        
        /// <summary>
        /// Ruft den Widget/View Schlüssel ab, welcher im View-Kontext eindeutig sein muss. Widgets/Views mir Werten aus 'System' sind reserviert für den Client-Kontext.
        /// </summary>
        public string Key { get; set; }
        
        /// <summary>
        /// Indicates whether a widget was changed
        /// </summary>
        public bool HasChanges { get; set; }
        
        /// <summary>
        /// Ruft ab, ob ein Template ist Systemintern ist.
        /// </summary>
        /// <remarks>
        /// Interne Widget sind nicht in Datenbank gespeichert und sind im Kontext von den Designer für die Benutzung in Widgets vorhanden.
        /// Letztenendes muss natürlich auf anderer Server-Seite die Bennenungskonvention für 'System'-Widgets beachtet werden.
        /// Achtung: 'InternalUse' wird einige Abfragen stark verlangsamen.
        /// </remarks>
        public bool System { get; set; }
        
        /// <summary>
        /// Ruft ab oder legt fest, ob ein View generell mit der Produktlizenzierung verbunden ist.
        /// Diese muss manuell per Code geprüft werden.
        /// </summary>
        /// <value>
        /// Boolean. Bedeutung:
        /// wahr: Der View ist mit keiner Lizenzinformation verbunden und kann nicht aufgruned fehlender oder nicht vorhandener Lizenzierung gesperrt werden.
        /// falsch: (Default) Der View prüft zugriff auf Features, falls die Features nicht gegeben sind, ist der Widget nicht zugänglich.
        /// </value>
        bool Valnonex.Pandora.Contracts.Licensing.ILicensedItem.SkipLicenseChecking { get; set; }
        
        /// <summary>
        /// Ruft ab, dass ein Workspace auf keinem Widget Anwendung findet.
        /// </summary>
        public bool IgnoreWorkspace { get; set; }
    }
    
    /// <summary>
    /// Stellt einen Widget-View-Fragment Datensatz bereit.
    /// </summary>
    public class ContentWidgetViewInfo : ContentWidgetViewBase {
        
        [global::Newtonsoft.Json.JsonIgnoreAttribute()]
        public int LicenseVersion;
        
        public ContentWidgetViewInfo() {
        }
        
        public ContentWidgetViewInfo(ContentWidgetViewInfo viewInfo) {
            if ((viewInfo == null)) {
                return ;
            }
            this.Id = viewInfo.Id;
            this.Title = viewInfo.Title;
            this.Header = viewInfo.Header;
            this.HeaderStrings = viewInfo.HeaderStrings;
            this.TitleStrings = viewInfo.TitleStrings;
            this.Description = viewInfo.Description;
            this.Type = viewInfo.Type;
            this.Position = viewInfo.Position;
            this.Key = viewInfo.Key;
            this.HasChanges = viewInfo.HasChanges;
            this.System = viewInfo.System;
            this.Template = new LayoutItem(viewInfo.Template, true);
            this.Owner = viewInfo.Owner;
            this.Published = viewInfo.Published;
            this.CustomizationLevel = viewInfo.CustomizationLevel;
            this.Customized = viewInfo.Customized;
            this.PartnerCustomization = viewInfo.PartnerCustomization;
            this.LicenseVersion = viewInfo.LicenseVersion;
            this.IgnoreWorkspace = viewInfo.IgnoreWorkspace;
        }
        
        /// <summary>
        /// Ruft den View Layout-Baum ab oder legt den fest.
        /// </summary>
        public LayoutItem Template { get; set; }
        
        /// <summary>
        /// Ruft den Besitzer des Widgets ab oder legt diesen fest.
        /// </summary>
        public System.Nullable<System.Guid> Owner { get; set; }
        
        /// <summary>
        /// Ruft ab, ob der View veröffentlicht ist.
        /// </summary>
        public bool Published { get; set; }
        
        /// <summary>
        /// Ruft die Html-Eigenschaft ab oder legt diese fest.
        /// </summary>
        public string Html { get; set; }
        
        /// <summary>
        /// Ruft die Übersetzungen für den View-Titel ab oder legt diese fest.
        /// </summary>
        /// <value>
        /// Liste
        /// </value>
        public Valnonex.Pandora.Contracts.Internationalization.LocalizationStringValue[] TitleStrings { get; set; }
        
        /// <summary>
        /// Ruft die Übersetzungen für View-Header ab oder legt diese fest.
        /// </summary>
        /// <value>
        /// List
        /// </value>
        public Valnonex.Pandora.Contracts.Internationalization.LocalizationStringValue[] HeaderStrings { get; set; }
        
        /// <summary>
        /// CustomizationLevel
        /// </summary>
        [global::Newtonsoft.Json.JsonIgnoreAttribute()]
        public Valnonex.Pandora.Contracts.ContentWidget.CustomizationLevel CustomizationLevel { get; set; }
        
        [global::Newtonsoft.Json.JsonIgnoreAttribute()]
        public bool Customized { get; set; }
        
        [global::Newtonsoft.Json.JsonIgnoreAttribute()]
        public bool PartnerCustomization { get; set; }
    }
    
    /// <summary>
    /// Stellt einen Widget-Fragment Datensatz bereit.
    /// </summary>
    public class ContentWidgetViewTransformation : ContentWidgetViewBase {
        public ContentWidgetViewTransformation() {
        }
        
        /// <summary>
        /// Ruft den View Layout-Baum ab oder legt den fest.
        /// </summary>
        public string Template { get; set; }
    }
    
    public class CustomizationResult {
        
        /// <summary>
        /// Id des Fragments
        /// </summary>
        public System.Guid FragmentId { get; set; }
        
        /// <summary>
        /// Customization-safe template was changed
        /// </summary>
        public bool DataModelExtentionChanged { get; set; }
        
        /// <summary>
        /// Restricted template was changed
        /// </summary>
        public bool TemplateChanged { get; set; }
        
        /// <summary>
        /// Indicate new waiting for publishing customization was created
        /// </summary>
        public bool IsNew { get; set; }
    }
    
    public class CustomizationComparer : System.Collections.Generic.IComparer<ICustomizable> {
        
        public int Compare(ICustomizable x, ICustomizable y) {
            if (((((x != null) 
                        && (y != null)) 
                        && (x != y)) 
                        && (x.PartnerCustomization != y.PartnerCustomization))) {
                if (x.PartnerCustomization) {
                    return -1;
                }
                return 1;
            }
            if (((((x != null) 
                        && (y != null)) 
                        && (x != y)) 
                        && (x.Legacy != y.Legacy))) {
                if (x.Legacy) {
                    return -1;
                }
                return 1;
            }
            if (((x == null) 
                        || (y == null))) {
                return 0;
            }
            if ((x == y)) {
                return 0;
            }
            return x.Order.CompareTo(y.Order);
        }
    }
    
    public class TemplateActionContext : Valnonex.Persistence.Contracts.BehaviorActionContext {
        
        /// <summary>
        /// Widget-Id
        /// </summary>
        public System.Guid WidgetId { get; set; }
        
        /// <summary>
        /// Widget-Typ
        /// </summary>
        public ContentWidgetType WidgetType { get; set; }
    }
    
    /// <summary>
    /// Markiert ein Template Framgnent als kundenspezifisch
    /// </summary>
    public class TemplateCustomization : ICustomizable, IPublishable {
        
        /// <summary>
        /// Customization template fragment id
        /// </summary> 
        public System.Guid Id { get; set; }
        /// <summary>
        /// Unrestricted layout fragment changes
        /// </summary> 
        public string NonVisualControlsDiff { get; set; }
        /// <summary>
        /// Unrestricted DataModel extention fragment changes
        /// </summary> 
        public string DataModelExtentionDiff { get; set; }
        /// <summary>
        /// Publish flag
        /// </summary> 
        public bool Published { get; set; }
        /// <summary>
        /// Owner
        /// </summary> 
        public System.Guid Owner { get; set; }
        /// <summary>
        /// Order
        /// </summary> 
        public int Order { get; set; }
        /// <summary>
        /// Legacy flagged (only templates added before customization upgrade 26.2 marked as legacy)
        /// </summary>
        public bool Legacy { get { return false; } }
        /// <summary>
        /// Flag that shows that this customization is partner customization
        /// </summary>
        public bool PartnerCustomization { get; set; }
        }
    
    /// <summary>
    /// Markiert eine View Fragment als kundenspezifisch
    /// </summary>
    public class TemplateViewCustomization : ICustomizable, IPublishable {
        
        /// <summary>
        /// Customization template fragment id
        /// </summary> 
        public System.Guid Id { get; set; }
        /// <summary>
        /// View id
        /// </summary> 
        public System.Guid ViewId { get; set; }
        /// <summary>
        /// Template id
        /// </summary> 
        public System.Guid TemplateId { get; set; }
        /// <summary>
        /// Restricted layout fragment changes
        /// </summary> 
        public string TemplateDiff { get; set; }
        /// <summary>
        /// Unrestricted DataModel extention fragment changes
        /// </summary> 
        public string DataModelExtentionDiff { get; set; }
        /// <summary>
        /// Publish flag
        /// </summary> 
        public bool Published { get; set; }
        /// <summary>
        /// Owner
        /// </summary> 
        public System.Guid Owner { get; set; }
        /// <summary>
        /// Position if View was cutomised from store (if not null, it is a new view)
        /// </summary> 
        public int? Position { get; set; }
        /// <summary>
        /// Order
        /// </summary> 
        public int Order { get; set; }
        /// <summary>
        /// Legacy flagged (only templates added before customization upgrade 26.2 mark as legacy)
        /// </summary>
        public bool Legacy { get { return true; } }
        /// <summary>
        /// Flag that shows that this customization is partner customization
        /// </summary>
        public bool PartnerCustomization { get; set; }
        }
    
    /// <summary>
    /// Merge informations for a template (old,new,server-side) 
    /// </summary>
    public class UpdateMergeCustomizationsInfo {
        
        /// <summary>
        /// Restricted template changes
        /// </summary>
        public string NonVisualDiff { get; set; }
        
        /// <summary>
        /// Data model extention changes
        /// </summary>
        public string DataModelDiff { get; set; }
        
        /// <summary>
        /// New template layout
        /// </summary>
        public string NewNonVisual { get; set; }
        
        /// <summary>
        /// New data model extention changes
        /// </summary>
        public string NewDataModel { get; set; }
        
        /// <summary>
        /// View layout diffs
        /// </summary>
        public System.Collections.Generic.Dictionary<System.Guid, string> ViewDiffs { get; set; }
        
        /// <summary>
        /// New View Layouts
        /// </summary>
        public System.Collections.Generic.Dictionary<System.Guid, string> NewViewLayouts { get; set; }
        
        public bool IsSystem { get; set; }
    }
    
    /// <summary>
    /// Stellt einen Widget-Fragment Datensatz bereit.
    /// </summary>
    public class ContentWidgetWizard : ContentWidgetBase {
        
        public ContentWidgetWizard () {
            this.WidgetType = (Valnonex.Pandora.Contracts.ContentWidgetType.Wizard);
        }
        
        /// <summary>
        /// Ruft FinishTitle-eigenschaft ab oder legt ste fest.
        /// </summary>
        public string FinishTitle { get; set; }
        
        /// <summary>
        /// Ruft Service ab, Service Operation oder des DataDefinition oder legt dieses fest.
        /// </summary>
        public System.Guid Service { get; set; }
        
        /// <summary>
        /// Ruft die ServiceOperation-Eigenschaft ab oder legt diese fest.
        /// </summary>
        public System.Guid ServiceOperation { get; set; }

        /// <summary>
        /// Ruft die DataDefinition-Eigenschaft ab oder legt diese fest.
        /// </summary>
        public string DataDefinition { get; set; }
    
        /// <summary>
        /// Ruft die ClassDisplayName-Eigenschaft ab oder legt diese fest.
        /// </summary>
        public string ClassDisplayName { get; set; }
    }
}

#pragma warning restore 1591
