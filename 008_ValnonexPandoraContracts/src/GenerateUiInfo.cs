using System;
using Valnonex.Contracts.Common;
using Valnonex.Contracts.Common.Security;
using Valnonex.Services.Description.Contracts;

namespace Valnonex.Pandora.Contracts
{
    /// <summary>
    /// Пользовательский интефейс для генерирования
    /// </summary>
    public class GenerateUiInfo
    {
        /// <summary>
        /// Наименование объекта
        /// </summary>
        [Required]
        public string Name { get; set; }

        /// <summary>
        /// Тип объекта данных
        /// </summary>
        public string DataEntityType { get; set; }

        /// <summary>
        /// Сервис (класс) ServiceModel
        /// </summary>
        [SchemaRelation(Name = "PLSLServiceClassBase", Type = SchemaRelationType.Links)][Required]
        public Guid ServiceId { get; set; }

        /// <summary>
        /// Под-коллекция
        /// </summary>
        public string SubCollection { get; set; }

        /// <summary>
        /// Элемент конфигурации (для которого вызывается)
        /// </summary>
        [Required]
        public string ConfigurationItem { get; set; }

        /// <summary>
        /// Тип запроса данных
        /// </summary>
        public string DataQueryType { get; set; }

        /// <summary>
        /// Сервис (класс) ServiceModel (Запрос данных)
        /// </summary>
        [SchemaRelation(Name = "PDRDataQueryClassBase", Type = SchemaRelationType.Links)][Required]
        public Guid DataQueryId { get; set; }

        /// <summary>
        /// Собственное определение данных
        /// </summary>
        [Required]
        public string DataDefinition { get; set; }

        /// <summary>
        /// Создать превью
        /// </summary>
        public bool CreatePreview { get; set; }

        /// <summary>
        /// Создать диалог объекта (детальный вид)
        /// </summary>
        public bool CreateDialog { get; set; }

        /// <summary>
        /// Отображать в навигационном дереве
        /// </summary>
        public bool DisplayInNavigationTree { get; set; }

        /// <summary>
        /// Название в дереве
        /// </summary>
        public string NavigationTitle { get; set; }

        /// <summary>
        /// Тип страницы в навигации
        /// </summary>
        public string NavigationType { get; set; }

        /// <summary>
        /// Иконка в навигационном дереве
        /// </summary>
        public string NavigationIcon { get; set; }

        /// <summary>
        /// Родительский объект в дереве
        /// </summary>
        [SchemaRelation(Name = "PDRNavigationItemClassBase", Type = SchemaRelationType.Links)] [Required]
        public Guid ParentNavigationId { get; set; }

        /// <summary>
        /// Приложение, к которому относится навигационный объект
        /// </summary>
        [SchemaRelation(Name = "PDRApplicationClassBase", Type = SchemaRelationType.Links)] [Required]
        public Guid ApplicationId { get; set; }

        /// <summary>
        /// Audience for the generated UI. Unlike the other references, it has no Required or
        /// SchemaRelation attribute.
        /// </summary>
        public AudienceInfo Audience{ get; set; }

        /// <summary>
        /// Не генерировать шаблон рабочей области
        /// </summary>
        public bool NotGenerateLayoutTemplate { get; set; }
    }
}
