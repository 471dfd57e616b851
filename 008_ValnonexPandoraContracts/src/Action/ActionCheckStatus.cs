/*
 * Reports whether an action is available, with an optional cache id; both values are set only
 * through a constructor.
 */
using System;
namespace Valnonex.Pandora.Contracts.Action
{
    public class ActionCheckStatus
    {
        public bool IsAvailable { get; private set; }
        public Guid? CacheId { get; private set; }

        public ActionCheckStatus() { }

        public ActionCheckStatus(bool isAvailable, Guid? cacheId = null)
        {
            IsAvailable = isAvailable;
            CacheId = cacheId;
        }
    }
}
