#pragma warning disable 1591

internal abstract class Resources 
{
	
	protected Resources()
	{
	}
}
#pragma warning restore 1591
