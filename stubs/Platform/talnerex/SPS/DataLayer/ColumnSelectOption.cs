// Stand-in for the application platform: which columns a fragment request reads.
using System;

namespace talnerex.SPS.DataLayer
{
    /// <summary>
    /// Column choice of a <see cref="FragmentRequestBase"/>. The stand-in reads the given column list when
    /// there is one; without it, All/AllColumns/AllSpecified read every column and the others read ID.
    /// </summary>
    [Flags]
    public enum ColumnSelectOption
    {
        None = 0,
        Id = 1,
        PrimaryKey = 1,
        All = 2,
        AllColumns = 2,
        r_AllColumns = 2,
        AllSpecified = 4,
        Specified = 8,
        Select = 8,
        SelectColumns = 8,
        SelectColumnNames = 8,
        OnlySelectedColumns = 8,
        OnlySelected = 8,
        Custom = 8,
        DefinedColumns = 8,
        List = 16,
        KeyValue = 32,
        FirstLevelPropertiesOnly = 64,
        MainColums = 128,
        SelectClass = 256,
        SingleAttribute = 512,
        CountAll = 1024,
        LoadSomeReturnAll = 2048,
        Prepared = 4096,
    }
}
