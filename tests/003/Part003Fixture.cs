using System;
using System.Collections.Generic;
using System.IO;
using Valnonex.CUSTUtility.Core;

namespace Valnonex.Tests.Part003
{
    /// <summary>Starts the platform as the Host does, with the seed SQL of tests/003 and a fresh base folder.</summary>
    public abstract class Part003Fixture
    {
        protected Part003Fixture()
        {
            BasePath = Path.Combine(Path.GetTempPath(), "h003-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(BasePath);
            string seed = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "003", "seed.sql");
            Stubs.PlatformBootstrap.Start(new Dictionary<string, string> { ["ApplicationBasePath"] = BasePath, ["SeedSql"] = seed },
                new[] { typeof(Encryptor).Assembly });
        }

        protected string BasePath { get; }

        /// <summary>The production connection the jobs are given (SQL Server on this machine: none runs here).</summary>
        protected const string Connection = "Data Source=127.0.0.1;Initial Catalog=Production;Integrated Security=True;Connect Timeout=2";
    }
}
