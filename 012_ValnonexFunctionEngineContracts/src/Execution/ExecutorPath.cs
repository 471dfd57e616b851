namespace Valnonex.FunctionEngine.Contracts.Execution;

using System;
using System.IO;

#pragma warning disable CS8618
public class ExecutorPath
{
    public string Directory { get; }
    public string FullPath { get; }
    public bool IsExecutable { get; }
    public string SharedDepsDirectory { get; }

    /// <summary>
    /// Root of all platform folders (e.g. <c>…/platform/</c> next to the launcher).
    /// Realtime AssemblyLoadContexts use this as probe root so dependencies discovered
    /// under either <c>netcore/</c> or <c>fx48/</c> resolve from the same share.
    /// </summary>
    public string PlatformRoot { get; }

    /// <summary>
    /// The platform folder is resolved against the application base directory; PlatformRoot keeps
    /// the unresolved folder as given.
    /// </summary>
    public ExecutorPath(string platformFolder, string exeName)
    {
        PlatformRoot = platformFolder;
        string baseDir = AppDomain.CurrentDomain.BaseDirectory;
        Directory = Path.Combine(baseDir, platformFolder);
        FullPath = Path.Combine(Directory, exeName);
        SharedDepsDirectory = Path.Combine(Directory, "shared");
        // Only a ".exe" extension in any letter case counts as executable.
        IsExecutable = Path.GetExtension(FullPath)?.Equals(".exe", StringComparison.OrdinalIgnoreCase) ?? false;
    }
}
#pragma warning restore CS8618
