namespace Valnonex.FunctionEngine.Contracts.RealTime;

/// <summary>
/// Thrown when a task arrives at an executor whose assembly version differs
/// from what is already loaded. The task cannot be executed here — it must
/// be retried on a fresh executor instance.
/// </summary>
public class VersionMismatchException : Exception
{
    /// <summary>
    /// Carries both versions so the caller can log the conflict and reroute the task to a new
    /// executor.
    /// </summary>
    public string AssemblyName { get; }
    public Version RequestedVersion { get; }
    public Version LoadedVersion { get; }

    public VersionMismatchException(string assemblyName, Version requestedVersion, Version loadedVersion)
        : base($"Assembly version mismatch for '{assemblyName}': " +
               $"requested version {requestedVersion} but version {loadedVersion} is already loaded. " +
               $"Task must be retried on a new executor instance.")
    {
        AssemblyName = assemblyName;
        RequestedVersion = requestedVersion;
        LoadedVersion = loadedVersion;
    }

    /// <summary>
    /// Same message as the other constructor, additionally preserving the underlying failure as the
    /// inner exception.
    /// </summary>
    public VersionMismatchException(string assemblyName, Version requestedVersion, Version loadedVersion, Exception innerException)
        : base($"Assembly version mismatch for '{assemblyName}': " +
               $"requested version {requestedVersion} but version {loadedVersion} is already loaded. " +
               $"Task must be retried on a new executor instance.", innerException)
    {
        AssemblyName = assemblyName;
        RequestedVersion = requestedVersion;
        LoadedVersion = loadedVersion;
    }
}
