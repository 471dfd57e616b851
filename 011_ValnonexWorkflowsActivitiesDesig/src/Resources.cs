namespace Valnonex.Workflows.Activities.Design
{
    /// <summary>
    /// Makes the part's strings reachable as Resources.X from all of its namespaces; without it
    /// the platform's Valnonex.Resources namespace is found first.
    /// </summary>
    internal sealed class Resources : Properties.Resources
    {
    }
}
