/*
 * Dialog widget data operations: getting new or updated entity data for a dialog, creating an
 * empty fragment, and working out and applying merge changes.
 */
using Valnonex.Persistence.Contracts;
using System;
using System.Collections.Generic;

namespace Valnonex.Pandora.Contracts
{
    public interface IContentWidgetDialogService
    {
        MinimalEntity GetNewData(Guid dialogId, string parameters, Dictionary<string, object> context);
        MinimalEntity UpdateData(Guid dialogId, string data, Dictionary<string, object> context);
        DbFragment GetNewFragment(string fragmentName);
        MergeEntity[] GetChanges(string typeName, MergeInfo mergeInfo, bool full = false);
        /// <summary>
        /// Takes MergeEntity items of the same type GetChanges returns and gives back the resulting
        /// entity for the widget and object.
        /// </summary>
        MinimalEntity ApplyChanges(Guid widgetId, Guid objectId, string alias, bool loadLocalization, IEnumerable<MergeEntity> mergeEntities);
    }
}
