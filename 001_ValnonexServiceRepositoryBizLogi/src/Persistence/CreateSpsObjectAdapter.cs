/*
 * An adapter whose Load ignores the culture flag and sets DbObject to a new object that
 * ObjectRequest.CreateObject makes for the adapter's type and id.
 */
using System;
using talnerex.SPS.DataLayer;

namespace Valnonex.ServiceRepository.BizLogic.Persistence
{
    public class CreateSpsObjectAdapter : SpsObjectAdapter
    {
        public CreateSpsObjectAdapter(Guid typeId, Guid objectId) : base(typeId, objectId)
        {
        }

        public override void Load(bool getAllCultures = false)
        {            
            DbObject = ObjectRequest.CreateObject(TypeId, ObjectId);
        }
    }
}
