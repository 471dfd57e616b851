namespace Valnonex.Pandora.BizLogic.BackgroundProcessLocalization
{
    /// <summary>
    /// Reads one global resource string of an assembly.
    /// </summary>
    public interface IGlobalResourceManager
    {
        string GetGlobalResourceString(string assemblyName, string key);
    }
}
