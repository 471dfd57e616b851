/*
 * Mutable record of one executor process: its OS process handle, last heartbeat time, memory used
 * in megabytes, loaded assembly names and a busy flag.
 */
namespace Valnonex.FunctionEngine.Contracts.Execution;

using System;
using System.Diagnostics;
using System.Collections.Generic;

#pragma warning disable CS8618

public class ExecutorMetadata
{
    public Process Process { get; set; }
    public DateTime LastHeartbeat { get; set; }
    public long MemoryUsedInMB { get; set; }
    public List<string> LoadedAssemblies { get; set; }
    public bool IsBusy { get; set; }
}

#pragma warning restore CS8618
