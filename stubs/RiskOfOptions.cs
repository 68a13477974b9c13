// Small working replacement for the RiskOfOptions plug-in's settings menu: it keeps the mod's
// description and its options in the order added, each with the entry it edits and its bounds.
using System.Collections.Generic;
using BepInEx.Configuration;
using RiskOfOptions.OptionConfigs;
using RiskOfOptions.Options;

namespace RiskOfOptions {
  public static class ModSettingsManager {
    private static readonly List<BaseOption> _options = new();

    public static string ModDescription { get; private set; }

    /// <summary>The menu's options, in the order added.</summary>
    public static IReadOnlyList<BaseOption> Options => _options;

    public static void SetModDescription(string description) {
      ModDescription = description;
    }

    public static void AddOption(BaseOption option) {
      _options.Add(option);
    }
  }
}

namespace RiskOfOptions.OptionConfigs {
  public class SliderConfig {
    public float min;
    public float max;
    public string FormatString;
  }

  public class IntSliderConfig {
    public int min;
    public int max;
  }
}

namespace RiskOfOptions.Options {
  public abstract class BaseOption {
    protected BaseOption(ConfigEntryBase entry) {
      Entry = entry;
    }

    public ConfigEntryBase Entry { get; }
  }

  public class CheckBoxOption : BaseOption {
    public CheckBoxOption(ConfigEntry<bool> configEntry) : base(configEntry) {
    }
  }

  public class SliderOption : BaseOption {
    public SliderOption(ConfigEntry<float> configEntry, SliderConfig config) : base(configEntry) {
      Config = config;
    }

    public SliderConfig Config { get; }
  }

  public class IntSliderOption : BaseOption {
    public IntSliderOption(ConfigEntry<int> configEntry, IntSliderConfig config) : base(configEntry) {
      Config = config;
    }

    public IntSliderConfig Config { get; }
  }
}
