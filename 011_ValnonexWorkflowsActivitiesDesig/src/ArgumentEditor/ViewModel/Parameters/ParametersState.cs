namespace Valnonex.Workflows.Activities.Design.ArgumentEditor.ViewModel.Parameters
{
    /// <summary>
    /// State of a parameter list relative to the parameters its source offers.
    /// </summary>
    public enum ParametersState
    {
        Ok,
        NoParameters,
        NoneAvailable,
        ParametersNotAvailable,
        FragmentsAreDifferentFromInternals,
        PickupSelected,
        Manual,
        Collapsed
    }
}
