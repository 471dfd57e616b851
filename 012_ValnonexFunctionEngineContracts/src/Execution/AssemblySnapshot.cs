namespace Valnonex.FunctionEngine.Contracts.Execution;

#pragma warning disable CS8618

/// <summary>
/// A .NET assembly loaded by an executor, with its version, location and target.
/// </summary>
public sealed class AssemblySnapshot
{
    /// <summary>
    /// Version and Target are plain strings as reported by the executor.
    /// </summary>
    public string Name { get; set; }
    public string Version { get; set; }
    public string Path { get; set; }
    public string Target { get; set; }
}

#pragma warning restore CS8618
