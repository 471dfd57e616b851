namespace Valnonex.UEMConsole.Common.Models
{
    /// <summary>
    /// A request for the items related to one object: the relation name picks the service, the
    /// entity class names the parent's model type.
    /// </summary>
    public class RelationQuery
    {
        public string RelationName { get; set; }

        public string EntityClassName { get; set; }

        public string ObjectId { get; set; }
    }
}
