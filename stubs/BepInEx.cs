// Stand-in for the BepInEx loader (a host, not rebuilt): the attributes, the plug-in base class with
// its logger and config file, and the loader's table of loaded plug-ins, which whoever loads fills.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using BepInEx.Configuration;
using BepInEx.Logging;
using UnityEngine;

namespace BepInEx {
  [AttributeUsage(AttributeTargets.Class)]
  public class BepInPlugin : Attribute {
    /// <summary>
    /// The version argument is dropped in this stub, unlike BepInEx, whose attribute parses it and
    /// exposes it as Version.
    /// </summary>
    public BepInPlugin(string guid, string name, string version) {
      GUID = guid;
      Name = name;
    }

    public string GUID { get; }
    public string Name { get; }
  }

  [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
  public class BepInDependency : Attribute {
    public enum DependencyFlags {
      HardDependency = 1,
      SoftDependency = 2
    }

    /// <summary>
    /// Both arguments are ignored in this stub, unlike BepInEx, which keeps the GUID and flags for
    /// the loader's dependency check.
    /// </summary>
    public BepInDependency(string dependencyGUID, DependencyFlags flags) {
    }
  }

  public abstract class BaseUnityPlugin : MonoBehaviour {
    protected BaseUnityPlugin() {
      var info = (BepInPlugin)Attribute.GetCustomAttribute(GetType(), typeof(BepInPlugin));
      Logger = new ManualLogSource(info.Name);
      Config = new ConfigFile(Path.Combine("BepInEx", "config", info.GUID + ".cfg"));
    }

    protected ManualLogSource Logger { get; }
    public ConfigFile Config { get; }
  }
}

namespace BepInEx.Bootstrap {
  public class PluginInfo {
  }

  public static class Chainloader {
    /// <summary>Loaded plug-ins by GUID.</summary>
    public static Dictionary<string, PluginInfo> PluginInfos { get; } = new();
  }
}

namespace BepInEx.Logging {
  public class ManualLogSource {
    private readonly string _sourceName;

    public ManualLogSource(string sourceName) {
      _sourceName = sourceName;
    }

    public void LogDebug(object data) => Write("Debug", data);
    public void LogError(object data) => Write("Error", data);
    public void LogFatal(object data) => Write("Fatal", data);
    public void LogInfo(object data) => Write("Info", data);
    public void LogMessage(object data) => Write("Message", data);
    public void LogWarning(object data) => Write("Warning", data);

    private void Write(string level, object data) {
      Console.WriteLine($"[{level}: {_sourceName}] {data}");
    }
  }
}

namespace BepInEx.Configuration {
  /// <summary>
  /// The settings file: Bind reads a value the file holds, then writes the file with every bound entry.
  /// </summary>
  public class ConfigFile {
    private readonly string _path;
    private readonly Dictionary<(string, string), string> _fileValues = new();
    private readonly List<ConfigEntryBase> _entries = new();

    public ConfigFile(string path) {
      _path = path;
      if (!File.Exists(path)) {
        return;
      }
      var section = "";
      foreach (var line in File.ReadAllLines(path).Select(l => l.Trim())) {
        if (line.StartsWith("[") && line.EndsWith("]")) {
          section = line.Substring(1, line.Length - 2);
        } else if (!line.StartsWith("#") && line.Contains('=')) {
          var at = line.IndexOf('=');
          _fileValues[(section, line.Substring(0, at).Trim())] = line.Substring(at + 1).Trim();
        }
      }
    }

    public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description) {
      return Bind(section, key, defaultValue, new ConfigDescription(description));
    }

    public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue,
      ConfigDescription configDescription = null) {
      var entry = _entries.Find(e => e.Definition.Section == section && e.Definition.Key == key);
      if (entry != null) {
        return (ConfigEntry<T>)entry;
      }
      var bound = new ConfigEntry<T>(new ConfigDefinition(section, key), configDescription, defaultValue);
      if (_fileValues.TryGetValue((section, key), out var text)) {
        bound.Value = (T)Convert.ChangeType(text, typeof(T), CultureInfo.InvariantCulture);
      }
      _entries.Add(bound);
      Save();
      return bound;
    }

    /// <summary>
    /// Writes only a description line and "key = value" for each entry, unlike BepInEx, which also
    /// writes a file header and each setting's type and default value as comment lines.
    /// </summary>
    private void Save() {
      var lines = new List<string>();
      foreach (var group in _entries.GroupBy(e => e.Definition.Section)) {
        lines.Add($"[{group.Key}]");
        foreach (var entry in group) {
          lines.Add("");
          lines.Add($"## {entry.Description?.Description}");
          var value = Convert.ToString(entry.BoxedValue, CultureInfo.InvariantCulture);
          lines.Add($"{entry.Definition.Key} = {(entry.BoxedValue is bool ? value.ToLowerInvariant() : value)}");
        }
        lines.Add("");
      }
      Directory.CreateDirectory(Path.GetDirectoryName(_path));
      File.WriteAllLines(_path, lines);
    }
  }

  public class ConfigDefinition {
    public ConfigDefinition(string section, string key) {
      Section = section;
      Key = key;
    }

    public string Section { get; }
    public string Key { get; }
  }

  public class ConfigDescription {
    public ConfigDescription(string description, AcceptableValueBase acceptableValues = null) {
      Description = description;
      AcceptableValues = acceptableValues;
    }

    public string Description { get; }
    public AcceptableValueBase AcceptableValues { get; }
  }

  public abstract class AcceptableValueBase {
    public abstract object Clamp(object value);
  }

  /// <summary>A value outside the range, read or set, is clamped into it.</summary>
  public class AcceptableValueRange<T> : AcceptableValueBase where T : IComparable {
    public AcceptableValueRange(T minValue, T maxValue) {
      MinValue = minValue;
      MaxValue = maxValue;
    }

    public T MinValue { get; }
    public T MaxValue { get; }

    public override object Clamp(object value) {
      var typed = (T)value;
      return MinValue.CompareTo(typed) > 0 ? MinValue : MaxValue.CompareTo(typed) < 0 ? MaxValue : typed;
    }
  }

  public abstract class ConfigEntryBase {
    protected ConfigEntryBase(ConfigDefinition definition, ConfigDescription description) {
      Definition = definition;
      Description = description;
    }

    public ConfigDefinition Definition { get; }
    public ConfigDescription Description { get; }
    public abstract object BoxedValue { get; }
  }

  public sealed class ConfigEntry<T> : ConfigEntryBase {
    private T _value;

    internal ConfigEntry(ConfigDefinition definition, ConfigDescription description, T defaultValue)
      : base(definition, description) {
      Value = defaultValue;
    }

    public T Value {
      get => _value;
      // Setting a value here neither raises a change event nor rewrites the file, unlike BepInEx,
      // whose entries raise SettingChanged and save the file when it saves on every set.
      set => _value = Description?.AcceptableValues == null ? value : (T)Description.AcceptableValues.Clamp(value);
    }

    public override object BoxedValue => Value;
  }
}
