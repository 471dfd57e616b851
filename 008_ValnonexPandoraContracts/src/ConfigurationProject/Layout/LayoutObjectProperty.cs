using System;

namespace Valnonex.Pandora.Contracts.ConfigurationProject.Layout;

/// <summary>
/// Описание свойства объекта, который может быть использовано в макетах
/// </summary>
public class LayoutObjectProperty
{
    /// <summary>
    /// Идентификатор свойства
    /// </summary>
    public Guid Id { get; set; }
    /// <summary>
    /// Внутреннее имя свойства
    /// </summary>
    public string InternalName { get; set; }
    /// <summary>
    /// Отображаемое название свойства
    /// </summary>
    public string DisplayName { get; set; }
}
