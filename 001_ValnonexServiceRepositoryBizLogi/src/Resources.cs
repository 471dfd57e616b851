/// <summary>
/// Empty abstract base whose protected constructor allows only derived types to create instances.
/// </summary>
internal abstract class Resources
{
    protected Resources()
    {
    }
}
