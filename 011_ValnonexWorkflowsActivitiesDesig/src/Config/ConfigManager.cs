/*
 * Keeps each WPF window's position, size and state across sessions in settings.xml in the local
 * config folder, serialized with XmlSerializer. The Settings property reads the file on first use
 * and caches it in _settings for later calls. SaveWindowSettings updates or appends the entry for
 * a window and rewrites the whole file. LoadWindowSettings copies a stored entry back onto a
 * window. Both ignore a null window.
 */
using Valnonex.Workflows.Activities.Design.Services;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Xml.Serialization;

namespace Valnonex.Workflows.Activities.Design.Config
{
    public static class ConfigManager
    {
        private static Settings _settings;

        private const string FileName = "settings.xml";


        public static void SaveWindowSettings(Window window)
        {
            if (window == null)
            {
                return;
            }

            // Entries are keyed by the window class's short name, and the first matching entry is
            // used.
            var type = window.GetType().Name;

            var windowSettings = Settings.WindowSettings == null
                ? null
                : Settings.WindowSettings.FirstOrDefault(item => item.Type == type);

            if (windowSettings == null)
            {
                // A window seen for the first time gets a new entry. The list is created here if
                // the file held none.
                windowSettings = new WindowSettings();
                if (Settings.WindowSettings == null)
                {
                    Settings.WindowSettings = new List<WindowSettings>();
                }

                Settings.WindowSettings.Add(windowSettings);
            }

            windowSettings.Type = type;

            windowSettings.Left = window.Left;
            windowSettings.Top = window.Top;
            windowSettings.Width = window.Width;
            windowSettings.Height = window.Height;
            windowSettings.State = window.WindowState;

            // The whole settings object is written on every call, not just this window's entry.
            Save();
        }

        public static void LoadWindowSettings(Window window)
        {
            if (window == null)
            {
                return;
            }

            var type = window.GetType().Name;

            var windowSettings = Settings.WindowSettings == null
                ? null
                : Settings.WindowSettings.FirstOrDefault(item => item.Type == type);


            // With no stored entry, the window keeps its own default placement.
            if (windowSettings == null)
            {
                return;
            }

            window.Left = windowSettings.Left;
            window.Top = windowSettings.Top;
            window.Width = windowSettings.Width;
            window.Height = windowSettings.Height;
            window.WindowState = windowSettings.State;
        }


        private static Settings Settings
        {
            get
            {
                // Loads once. After that, every call works on the same cached instance.
                if (_settings == null)
                {
                    _settings = Load();
                }
                return _settings;
            }
        }

        private static void Save()
        {
            if (_settings == null)
            {
                return;
            }

            // Any error while writing is swallowed, so the settings stay only in memory for this
            // session.
            try
            {
                using (var sw = new StreamWriter(Path.Combine(LocalPathProvider.Instance.GetConfigLocalPath(string.Empty), FileName)))
                {
                    var xmlSerializer = new XmlSerializer(_settings.GetType());
                    xmlSerializer.Serialize(sw, _settings);
                    sw.Flush();
                }
            }
            catch
            {
            }
        }

        private static Settings Load()
        {
            try
            {
                using (var streamReader = new StreamReader(Path.Combine(LocalPathProvider.Instance.GetConfigLocalPath(string.Empty), FileName)))
                {
                    var xmlSerializer = new XmlSerializer(typeof(Settings));
                    _settings = (Settings)xmlSerializer.Deserialize(streamReader);
                }
            }
            catch
            {
                // A missing or unreadable file gives empty settings, so the first run starts with
                // no stored windows.
                _settings = new Settings();
            }

            return _settings;
        }


    }

    /// <summary>
    /// Root object serialized to settings.xml.
    /// </summary>
    public class Settings
    {
        public List<WindowSettings> WindowSettings { get; set; }
    }

    /// <summary>
    /// One stored placement per window class. Type holds the class's short name.
    /// </summary>
    public class WindowSettings
    {
        public string Type { get; set; }

        public double Left { get; set; }
        public double Top { get; set; }
        public double Height { get; set; }
        public double Width { get; set; }

        public WindowState State { get; set; }
    }
}
