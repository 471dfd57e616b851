/*
 * Checks that AssemblyRuntimeDetector.Detect maps an assembly, given as a file path or as raw
 * bytes, to a RuntimeCapabilities value. EmitAssembly produces real assembly bytes with or without
 * a TargetFramework attribute, so the byte overload can be tested against each marker.
 */
using System;
using System.IO;
using System.Reflection;
using System.Reflection.Emit;
using System.Runtime.Versioning;
using Valnonex.FunctionEngine.Contracts.DataObjects;
using Xunit;

namespace Valnonex.Tests.Part012
{
    public class AssemblyRuntimeDetectorTests
    {
        /// <summary>Writes a small real assembly (one class) carrying the given [TargetFramework], or none.</summary>
        private static byte[] EmitAssembly(string targetFramework)
        {
            // A fresh folder per call keeps each saved file apart; the folder and its contents are
            // deleted once the bytes are read.
            string dir = Path.Combine(Path.GetTempPath(), "part012-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            var name = new AssemblyName("Emitted" + Guid.NewGuid().ToString("N"));
            // AssemblyBuilderAccess.Save with a directory, a .NET Framework API, is what lets the
            // assembly be written to disk.
            AssemblyBuilder builder = AppDomain.CurrentDomain.DefineDynamicAssembly(name, AssemblyBuilderAccess.Save, dir);
            if (targetFramework != null)
                builder.SetCustomAttribute(new CustomAttributeBuilder(
                    typeof(TargetFrameworkAttribute).GetConstructor(new[] { typeof(string) }), new object[] { targetFramework }));
            ModuleBuilder module = builder.DefineDynamicModule(name.Name, name.Name + ".dll");
            // CreateType completes the type so that it is included when the assembly is saved.
            module.DefineType("Emitted.Function", TypeAttributes.Public).CreateType();
            builder.Save(name.Name + ".dll");
            byte[] bytes = File.ReadAllBytes(Path.Combine(dir, name.Name + ".dll"));
            Directory.Delete(dir, true);
            return bytes;
        }

        [Fact]
        public void Detect_reads_a_framework_assembly_from_its_path()
        {
            // The detector's own assembly file is expected to count as .NET Framework.
            Assert.Equal(RuntimeCapabilities.NetFrameworkWin, AssemblyRuntimeDetector.Detect(typeof(AssemblyRuntimeDetector).Assembly.Location));
        }

        [Theory]
        [InlineData(".NETCoreApp,Version=v8.0", RuntimeCapabilities.NetCoreAll)]
        [InlineData(".NETFramework,Version=v4.8", RuntimeCapabilities.NetFrameworkWin)]
        [InlineData(".NETStandard,Version=v2.0", RuntimeCapabilities.CrossPlatform)]
        public void The_TargetFramework_marker_decides(string targetFramework, RuntimeCapabilities expected)
        {
            // Each row emits a separate assembly carrying only that marker.
            Assert.Equal(expected, AssemblyRuntimeDetector.Detect(EmitAssembly(targetFramework)));
        }

        [Fact]
        public void Without_a_marker_the_core_library_reference_decides()
        {
            // mscorlib itself carries no [TargetFramework]; an emitted assembly references mscorlib
            Assert.Equal(RuntimeCapabilities.NetFrameworkWin, AssemblyRuntimeDetector.Detect(typeof(object).Assembly.Location));
            Assert.Equal(RuntimeCapabilities.NetFrameworkWin, AssemblyRuntimeDetector.Detect(EmitAssembly(null)));
        }

        [Fact]
        public void Missing_or_empty_input_is_unspecified()
        {
            // A path to a file that does not exist and a zero-length array both give Unspecified
            // instead of throwing.
            Assert.Equal(RuntimeCapabilities.Unspecified, AssemblyRuntimeDetector.Detect(Path.Combine(Path.GetTempPath(), "no-such-" + Guid.NewGuid() + ".dll")));
            Assert.Equal(RuntimeCapabilities.Unspecified, AssemblyRuntimeDetector.Detect(new byte[0]));
        }
    }
}
