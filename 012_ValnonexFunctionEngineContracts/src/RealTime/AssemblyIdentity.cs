namespace Valnonex.FunctionEngine.Contracts.RealTime;

/// <summary>
/// Identität einer Assembly für den Compatibility-Check.
/// Der Name ist der kanonische Simple-Name (ohne Version/Culture/PublicKeyToken).
/// </summary>
public class AssemblyIdentity
{
    public AssemblyIdentity(string name, Version version)
    {
        Name = name;
        Version = version;
    }

    /// <summary>Einfacher Assembly-Name (z.B. "Newtonsoft.Json").</summary>
    public string Name { get; set; }

    /// <summary>Assembly-Version (z.B. 1.2.3.4).</summary>
    public Version Version { get; set; }

    /// <summary>
    /// Wandelt ein Snapshot-Dictionary (Name → "Version") in eine strukturierte Liste um.
    /// Einträge mit leerem / null-Wert werden übersprungen.
    /// </summary>
    public static List<AssemblyIdentity> ConvertToList(Dictionary<string, string> dict) =>
        (dict ?? Enumerable.Empty<KeyValuePair<string, string>>())
        .Where(kv => !string.IsNullOrEmpty(kv.Value))
        .Select(kv => new AssemblyIdentity(kv.Key, Version.Parse(kv.Value)))
        .ToList();

    public override bool Equals(object? obj) => Equals(obj as AssemblyIdentity);

    public bool Equals(AssemblyIdentity? other) =>
        other is not null &&
        string.Equals(Name, other.Name, StringComparison.OrdinalIgnoreCase) &&
        Equals(Version, other.Version);

    /// <summary>
    /// The name is hashed case-insensitively to stay consistent with Equals; a null name hashes
    /// like an empty one.
    /// </summary>
    public override int GetHashCode() =>
        HashCode.Combine(StringComparer.OrdinalIgnoreCase.GetHashCode(Name ?? string.Empty), Version);

    public override string ToString() => $"{Name}, Version={Version}";
}
