// Stand-in for the application platform.
using System;

namespace Valnonex.Services.Description.Contracts
{
    public enum ColumnType
    {
        Undefined = 0,
        String,
        Text,
        LongText,
        Int,
        Number,
        Decimal,
        Double,
        Boolean,
        Date,
        ObjectId,
        Reference,
        Pickup,
        ManyPickup,
        PickupWithManyReference,
        Array,
        Table,
        Blob,
        XmlData,
        Unknown,
        DataGridSortService,
        ccString,
        ccDateTime,
        ccReference,
        ccListOfValues
    }
}
