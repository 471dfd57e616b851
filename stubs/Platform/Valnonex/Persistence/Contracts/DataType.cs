// Stand-in for the application platform: the data type of a schema attribute.
namespace Valnonex.Persistence.Contracts
{
    public enum DataType
    {
        Unknown = 0,
        Ansistr,
        Unicode,
        Clob,
        Blob,
        Bool,
        Signed8,
        Signed16,
        Signed32,
        Unsigned32,
        Double,
        Currency,
        Price,
        Time,
        Guid,
        String,
        Boolean,
        Integer,
        Long,
        Real,
        DateTime,
        Duration,
        Reference,
        InterfaceReference,
        List,
        Array,
        ManyToOne,
        File,
        Object,
        IPAdress,
        DbIPAdress,
        ID,
    }
}
