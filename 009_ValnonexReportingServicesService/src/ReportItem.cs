using System;

namespace Valnonex.ReportingServices.Services
{
  /// <summary>
  /// A report or folder as seen locally (<see cref="LocalPath"/>) and on the Report Server (<see cref="ServerUrl"/>).
  /// </summary>
  public class ReportItem : IComparable<ReportItem>
  {
    public ReportItem(string name, string localPath, string serverUrl)
    {
      Name = name;
      LocalPath = localPath;
      ServerUrl = serverUrl;
    }

    /// <summary>Name of the item (a report without its extension).</summary>
    public string Name { get; private set; }

    /// <summary>Local file or folder; null when the item exists on the server only.</summary>
    public string LocalPath { get; private set; }

    /// <summary>Path of the item on the Report Server.</summary>
    public string ServerUrl { get; private set; }

    /// <summary>Whether the item exists on the Report Server.</summary>
    public bool ServerExists { get; set; }

    public int CompareTo(ReportItem other)
    {
      return other == null ? 1 : String.Compare(Name, other.Name, StringComparison.OrdinalIgnoreCase);
    }
  }
}
