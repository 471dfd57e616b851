/*
 * Byte-backed change operation codes from 1 to 5. Most names after Delete are aliases that share
 * the value of Update, Create or Delete, so they compare equal.
 */
namespace Valnonex.Pandora.Contracts.ConfigurationProject
{
    public enum ConfigurationProjectChangeOperation : byte
    {
        Update = 1,
        Create = 2,
        Delete = 3,
        // Members the business logic (part 007) uses.
        ADD = Create,
        Add = Create,
        CREATE = Create,
        ClassAdded = 4,
        ClassDeleted = 5,
        DELETE = Delete,
        Insert = Create,
        Modify = Update,
        UPDATE = Update,
    }
}
