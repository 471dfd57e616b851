namespace Valnonex.Workflows.Activities.Design.Metadata
{
    /// <summary>
    /// Registrations shared by the activities that create or update a ticket of some kind: the
    /// ticket attributes of the base. Derived classes add their own entries first.
    /// </summary>
    public abstract class CreateOperationMetadata<T> : TicketActivityBaseMetaData<T>
    {
    }
}
