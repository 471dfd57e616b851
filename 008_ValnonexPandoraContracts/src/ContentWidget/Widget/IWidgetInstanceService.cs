/*
 * Declares widget instance handling. It covers adding an instance; copying or moving one to a
 * navigation id; deleting singly or per navigation; reading, with localization; updating; setting
 * editors; and a check on whether an instance can be modified.
 */
using Valnonex.Pandora.Contracts.Internationalization;
using System;

namespace Valnonex.Pandora.Contracts.ContentWidget.Widget
{
    public interface IWidgetInstanceService
    {
        Guid Add(WidgetInstanceAddInfo info);

        void Copy(Guid id, Guid navigationId);

        void Move(Guid id, Guid navigationId);

        void Delete(Guid id);

        void DeleteByNavigationId(Guid navigationId);

        WidgetInstanceInfo Get(Guid id);

        LocalizationStringFull[] GetLocalization(Guid widgetInstanceId);

        WidgetInstanceInfo[] GetByNavigationId(Guid navigationId, bool skipAudienceCheck = false);

        void ResetCache();

        void Update(Guid id, WidgetInstanceUpdateInfo info);

        void SetEditors(Guid objectId, Guid[] editors);

        /// <summary>
        /// editors is optional, so the check can be made against a given editor list or without
        /// one.
        /// </summary>
        bool CanBeModified(Guid objectId, Guid[] editors = null);
    }
}
