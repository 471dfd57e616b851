using System;
using System.Collections.Generic;
using Valnonex.Pandora.Contracts.ContentWidget.Widget;

namespace Valnonex.Pandora.Persistence.Contracts
{
    /// <summary>Widgets placed on dashboards (class PDRWidgetInstanceClass).</summary>
    public interface IWidgetInstanceRepository
    {
        IEnumerable<WidgetInstanceInfo> Get();

        /// <summary>One instance; throws RecordNotFoundException when the ID is not a widget instance.</summary>
        WidgetInstanceRecord Get(Guid id);

        Guid Add(WidgetInstanceAddInfo info);

        /// <summary>Sets the fields given (null fields are left as they are).</summary>
        void Update(Guid id, WidgetInstanceUpdateInfo info);

        void Delete(Guid id);

        WidgetInstanceCopyResult Copy(Guid id, Guid navigationId, Guid? owner);

        void Move(Guid id, Guid navigationId);

        Guid[] GetEditors(Guid id);

        void SetEditors(Guid id, Guid[] editors);

        void UpdateCustomization(Guid id, string customization);
    }
}
