namespace Valnonex.Pandora.Contracts.ContentWidget{

/// <summary>
///  ContentWidgetEntity
/// </summary>
public class ContentWidgetEntity{
/// <summary>
///  ContentWidgetEntity
/// </summary>
    public ContentWidgetEntity() { }
    
      
/// <summary>
///  ContentWidgetEntity
/// </summary>
/// <param name="name">name</param>
/// <param name="displayNm">displayNm</param>
    public ContentWidgetEntity(string name, string displayNm) { this.Name = name; this.DisplayName = displayNm; }
    
    /// <summary>
    /// Both properties stay null when the parameterless constructor is used.
    /// </summary>
    public string Name { get; set; }

    public string DisplayName { get; set; }

    }
}
