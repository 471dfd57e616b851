namespace Valnonex.FunctionEngine.Contracts.DataObjects;

using System.Text;

/// <summary>
/// Erkennt aus den rohen PE-Bytes einer Assembly, für welche Runtime sie kompiliert wurde.
///
/// Hintergrund: Die DB speichert keinen <see cref="FrameworkKind"/>, sondern liest genau ihn
/// nachträglich aus der geladenen Assembly via <c>GetFrameworkName()</c> aus. Deshalb läuft
/// der Dispatcher mangels Eingabedaten immer auf der <see cref="RuntimeCapabilities.Unspecified"/>-Optimistic-Path,
/// während der Executor (isolation-executor/realtime-executor) <i>nach</i> dem Laden auf Basis des
/// <c>GetFrameworkName()</c>-Ergebnisses die Fallback-Logik startet.
///
/// Dieser Detector schließt genau diese Lücke: Er prüft den PE-Byte-Stream einmalig beim Enqueue
/// auf eine <c>TargetFramework = …</c>-Annotation im Attribut <c>[TargetFramework("…")]</c>
/// (order-unabhängig als Byte-Pattern scannen — dafür muss kein Metadata-Layout verstanden werden),
/// bzw. auf typische Referenz-Assemblies, die nur eine bestimmte Runtime nutzt.
/// </summary>
public static class AssemblyRuntimeDetector
{
    // Byte-Pattern für den TargetFramework-Assembly-Metadata-Attribute (UTF-8 im PE-Blob).
    // Die vollständigen Marken lauten zum Beispiel:
    //   ".NETCoreApp,Version=v8.0"
    //   ".NETFramework,Version=v4.8"
    //   ".NETStandard,Version=v2.0"
    // Das Pattern reicht für die Klassifizierung, die Version-Angabe dahinter wird ignoriert.
    private static readonly byte[] TfmNetFramework = Encoding.UTF8.GetBytes(s: ".NETFramework,Version=v");
    private static readonly byte[] TfmNetCoreApp = Encoding.UTF8.GetBytes(s: ".NETCoreApp,Version=v");
    private static readonly byte[] TfmNetStandard = Encoding.UTF8.GetBytes(s: ".NETStandard,Version=v");

    // Fallback, wenn kein TargetFramework-Attribut vorhanden ist: Referenz-Assemblies, die
    // nur eine bestimmte Runtime benutzt.
    private static readonly byte[] RefCoreLib = Encoding.UTF8.GetBytes(s: "System.Private.CoreLib");
    private static readonly byte[] RefMscorlib = Encoding.UTF8.GetBytes(s: "mscorlib");
    private static readonly byte[] RefNetStandard = Encoding.UTF8.GetBytes(s: "netstandard");

    /// <summary>
    /// Erkennt die Capabilities einer Assembly anhand ihres Dateipfads.
    /// Liesst die Datei synchron (PE-Header sind klein genug für einen einmaligen Eingangs-Check beim Enqueue).
    /// Falls der Pfad leer oder die Datei nicht vorhanden ist, wird <see cref="RuntimeCapabilities.Unspecified"/> zurückgegeben.
    /// </summary>
    public static RuntimeCapabilities Detect(string assemblyPath)
    {
        // Returns Unspecified for a missing path instead of throwing, so enqueue can carry on.
        if (string.IsNullOrEmpty(assemblyPath) || !File.Exists(assemblyPath))
            return RuntimeCapabilities.Unspecified;

        // Read or detection failures, such as a locked or unreadable file, also give Unspecified.
        try
        {
            var assemblyData = File.ReadAllBytes(assemblyPath);
            return Detect(assemblyData);
        }
        catch
        {
            return RuntimeCapabilities.Unspecified;
        }
    }

    /// <summary>
    /// Erkennt die Capabilities bereits geladener PE-Bytes. Diese Überladung wird vom Enqueue-Pfad
    /// genutzt, wenn die Assembly-Bytes ohnehin schon im Speicher liegen (kein doppelter I/O).
    /// </summary>
    public static RuntimeCapabilities Detect(byte[] assemblyData)
    {
        // Null or empty input gives Unspecified.
        if (assemblyData == null || assemblyData.Length == 0)
            return RuntimeCapabilities.Unspecified;

        // An explicit TargetFramework marker takes precedence over guessing from references.
        var detectedKind = FindTargetFrameworkKind(assemblyData);
        if (detectedKind != FrameworkKind.Unknown)
        {
            return ToRuntimeCapabilities(detectedKind);
        }

        // Kein TargetFramework-Attribut gefunden: Referenzen-Fallback.
        // Besonders .NET Framework Binaires ohne Attribut lassen sich meist noch anders erkennen.
        return DetectByReferences(assemblyData);
    }

    /// <summary>
    /// Wandelt das erkannte <see cref="FrameworkKind"/> in die zugehörigen Capabilities um.
    /// </summary>
    public static RuntimeCapabilities ToRuntimeCapabilities(FrameworkKind kind) => kind switch
    {
        FrameworkKind.NetFramework => RuntimeCapabilities.NetFrameworkWin,
        FrameworkKind.NetCore => RuntimeCapabilities.NetCoreAll,
        FrameworkKind.NetStandard => RuntimeCapabilities.CrossPlatform,
        _ => RuntimeCapabilities.Unspecified,
    };

    /// <summary>
    /// NetCoreApp is checked first, so a blob containing several markers is classified as .NET
    /// Core.
    /// </summary>
    private static FrameworkKind FindTargetFrameworkKind(byte[] data)
    {
        // Each check scans the whole array, so a miss on all three costs three full passes.
        if (IndexOf(haystack: data, needle: TfmNetCoreApp) >= 0) return FrameworkKind.NetCore;
        if (IndexOf(haystack: data, needle: TfmNetFramework) >= 0) return FrameworkKind.NetFramework;
        if (IndexOf(haystack: data, needle: TfmNetStandard) >= 0) return FrameworkKind.NetStandard;
        return FrameworkKind.Unknown;
    }

    /// <summary>
    /// Order matters: core assemblies may also contain "netstandard" or "mscorlib", so CoreLib is
    /// tested first and mscorlib last.
    /// </summary>
    private static RuntimeCapabilities DetectByReferences(byte[] data)
    {
        if (IndexOf(haystack: data, needle: RefCoreLib) >= 0) return RuntimeCapabilities.NetCoreAll;
        if (IndexOf(haystack: data, needle: RefNetStandard) >= 0) return RuntimeCapabilities.CrossPlatform;
        if (IndexOf(haystack: data, needle: RefMscorlib) >= 0) return RuntimeCapabilities.NetFrameworkWin;
        return RuntimeCapabilities.Unspecified;
    }

    /// <summary>
    /// Naive byte search, O(n·m) in the worst case; empty needles and short haystacks return -1.
    /// </summary>
    private static int IndexOf(byte[] haystack, byte[] needle)
    {
        if (needle.Length == 0 || haystack.Length < needle.Length)
        {
            return -1;
        }

        // The last start position at which the whole needle still fits, e.g. 10 bytes and a 3-byte
        // needle give 7.
        var lastStart = haystack.Length - needle.Length;
        for (var i = 0; i <= lastStart; i++)
        {
            if (haystack[i] != needle[0])
            {
                continue;
            }

            // The first byte already matched, so the comparison starts at offset 1.
            var j = 1;
            for (; j < needle.Length; j++)
            {
                if (haystack[i + j] != needle[j])
                {
                    break;
                }
            }

            if (j == needle.Length)
            {
                return i;
            }
        }

        return -1;
    }
}
