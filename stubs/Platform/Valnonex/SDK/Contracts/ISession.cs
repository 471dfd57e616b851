// Stand-in for the software-distribution server's SDK: a session on the server.
using System;
using System.Collections.Generic;
using Valnonex.SDK.Contracts.Models;

namespace Valnonex.SDK.Contracts
{
    public interface ISession : IDisposable
    {
        IEnumerable<SdkGroup> Groups { get; }

        IEnumerable<SdkPackage> Packages { get; }

        /// <summary>Sets the distribution options of a package within a group (kept until <see cref="Save"/>).</summary>
        void SetDistributionCommands(SdkGroup group, SdkPackage package, DistributionOptions options);

        /// <summary>Writes the changes of this session to the server.</summary>
        void Save();
    }
}
