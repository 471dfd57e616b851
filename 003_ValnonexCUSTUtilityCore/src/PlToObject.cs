namespace Valnonex.CUSTUtility.Core
{
    /// <summary>Base of the named items of the transfer tools (item kinds and the like).</summary>
    public abstract class PlToObject
    {
        public System.Guid ID { get; protected set; }

        public abstract string Name { get; }

        public override string ToString() => Name;
    }
}
