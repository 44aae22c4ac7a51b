// Stand-in for BepInEx 5 (BepInPlugin, BaseUnityPlugin, Paths, ConfigFile/ConfigEntry/KeyboardShortcut, ManualLogSource)
// and HarmonyX's UnpatchSelf: plain members the mod calls; not BepInEx's code.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using BepInEx.Configuration;
using BepInEx.Logging;
using UnityEngine;

namespace BepInEx
{
    [AttributeUsage(AttributeTargets.Class)]
    public class BepInPlugin : Attribute
    {
        /// <summary>
        /// Version is ignored in this stub, unlike BepInEx's BepInPlugin, which parses it and
        /// exposes it as a Version property.
        /// </summary>
        public BepInPlugin(string GUID, string Name, string Version)
        {
            this.GUID = GUID;
            this.Name = Name;
        }

        public string GUID { get; }
        public string Name { get; }
    }

    /// <summary>
    /// ConfigPath can be set from outside in this stub, unlike BepInEx, where its setter is private
    /// and BepInEx fills it in at startup.
    /// </summary>
    public static class Paths
    {
        // The host sets it before the plug-in wakes.
        public static string ConfigPath { get; set; } = Path.Combine("BepInEx", "config");
    }

    public abstract class BaseUnityPlugin : MonoBehaviour
    {
        private ConfigFile _config;
        private ManualLogSource _logger;

        private BepInPlugin Info => (BepInPlugin)Attribute.GetCustomAttribute(GetType(), typeof(BepInPlugin));

        // <ConfigPath>/<GUID>.cfg, made on first use.
        public ConfigFile Config => _config ??= new ConfigFile(Path.Combine(Paths.ConfigPath, Info.GUID + ".cfg"));
        public ManualLogSource Logger => _logger ??= new ManualLogSource(Info.Name);
    }
}

namespace BepInEx.Logging
{
    public class ManualLogSource
    {
        private readonly string _source;

        public ManualLogSource(string sourceName) { _source = sourceName; }

        public void LogInfo(object data) => Log("Info   ", data);
        public void LogWarning(object data) => Log("Warning", data);
        public void LogError(object data) => Log("Error  ", data);

        /// <summary>
        /// This stub writes straight to the console, unlike BepInEx, which hands each message to
        /// its registered log listeners.
        /// </summary>
        private void Log(string level, object data) => System.Console.Out.WriteLine("[" + level + ":" + _source + "] " + data);
    }
}

namespace BepInEx.Configuration
{
    // "[Section]" then "Key = value" lines; values already in the file are read back on Bind.
    public class ConfigFile
    {
        private readonly Dictionary<(string, string), string> _read = new();
        private readonly List<(string Section, string Key, string Description, Func<string> Text)> _entries = new();
        private readonly string _path;

        public ConfigFile(string configPath)
        {
            _path = configPath;
            if (!File.Exists(configPath)) return;
            string section = "";
            foreach (string raw in File.ReadAllLines(configPath))
            {
                string line = raw.Trim();
                int eq = line.IndexOf('=');
                if (line.StartsWith("[") && line.EndsWith("]")) section = line.Substring(1, line.Length - 2);
                else if (!line.StartsWith("#") && eq > 0) _read[(section, line.Substring(0, eq).Trim())] = line.Substring(eq + 1).Trim();
            }
        }

        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description)
        {
            T value = defaultValue;
            if (_read.TryGetValue((section, key), out string text))
            {
                try { value = (T)Parse(typeof(T), text); }
                catch (Exception) { }   // unreadable: the default stays
            }
            var entry = new ConfigEntry<T>(this, value);
            _entries.Add((section, key, description, () => Write(entry.Value)));
            Save();
            return entry;
        }

        public void Save()
        {
            var sb = new StringBuilder();
            foreach (var g in _entries.GroupBy(e => e.Section))
            {
                sb.Append('[').Append(g.Key).Append("]\n\n");
                foreach (var e in g)
                    sb.Append("## ").Append((e.Description ?? "").Replace('\n', ' ')).Append('\n').Append(e.Key).Append(" = ").Append(e.Text()).Append("\n\n");
            }
            Directory.CreateDirectory(Path.GetDirectoryName(_path));
            File.WriteAllText(_path, sb.ToString());
        }

        private static object Parse(Type t, string s)
        {
            if (t == typeof(string)) return s;
            if (t.IsEnum) return Enum.Parse(t, s, true);
            if (t == typeof(KeyboardShortcut)) return KeyboardShortcut.Deserialize(s);
            return Convert.ChangeType(s, t, CultureInfo.InvariantCulture);
        }

        private static string Write(object v) => v switch
        {
            bool b => b ? "true" : "false",
            IFormattable f => f.ToString(null, CultureInfo.InvariantCulture),
            _ => v?.ToString() ?? "",
        };
    }

    public sealed class ConfigEntry<T>
    {
        private readonly ConfigFile _file;
        private T _value;

        internal ConfigEntry(ConfigFile file, T value)
        {
            _file = file;
            _value = value;
        }

        // Setting a new value rewrites the file.
        public T Value
        {
            get => _value;
            set
            {
                if (EqualityComparer<T>.Default.Equals(_value, value)) return;
                _value = value;
                _file.Save();
            }
        }
    }

    public struct KeyboardShortcut
    {
        private readonly KeyCode _main;
        private readonly KeyCode[] _modifiers;

        public KeyboardShortcut(KeyCode mainKey, params KeyCode[] modifiers)
        {
            _main = mainKey;
            _modifiers = modifiers ?? new KeyCode[0];
        }

        // The main key went down this frame while every modifier is held.
        public bool IsDown() => _main != KeyCode.None && Input.GetKeyDown(_main) && _modifiers.All(Input.GetKey);

        // "J", "J + LeftControl"; "Not set" for none.
        public override string ToString() =>
            _main == KeyCode.None ? "Not set" : string.Join(" + ", new[] { _main }.Concat(_modifiers));

        /// <summary>
        /// A key name that does not parse throws here, unlike BepInEx, which logs the failure and
        /// returns an empty shortcut; in Bind the throw is caught and the default stays.
        /// </summary>
        public static KeyboardShortcut Deserialize(string text)
        {
            var keys = text.Split('+').Select(k => k.Trim()).Where(k => k.Length > 0 && k != "Not set")
                .Select(k => (KeyCode)Enum.Parse(typeof(KeyCode), k, true)).ToArray();
            return keys.Length == 0 ? default : new KeyboardShortcut(keys[0], keys.Skip(1).ToArray());
        }
    }
}

namespace HarmonyLib
{
    // HarmonyX (the Harmony that BepInEx ships) has it; Lib.Harmony 2.4.3 does not.
    public static class HarmonyXCompat
    {
        public static void UnpatchSelf(this Harmony harmony) => harmony.UnpatchAll(harmony.Id);
    }
}
