namespace Valnonex.Pandora.Contracts.Services.DataLayerProvider
{
    /// <summary>The data layer provider the web-service catalogue names; its callers use no member of it.</summary>
    public interface IDataLayerProvider
    {
    }
}
