/*
 * Registers every PluginConfig entry with the RiskOfOptions in-game settings menu, and gives each
 * widget the same range as the AcceptableValueRange bound in PluginConfig. Bool entries become
 * checkboxes, float entries become sliders with a display format, and int entries become integer
 * sliders. Register is the only entry point, and the plugin's Awake calls it only after finding
 * the RiskOfOptions plugin among the loaded plugins.
 */
using System.Runtime.CompilerServices;
using ExtendedSacrifice.Configuration;
using RiskOfOptions;
using RiskOfOptions.OptionConfigs;
using RiskOfOptions.Options;

namespace ExtendedSacrifice.Compatibility;

internal static class RiskOfOptionsCompat {
  /// <summary>
  /// Must equal the soft dependency string on the plugin class, because Awake looks this value up
  /// in the loaded plugin list.
  /// </summary>
  public const string PluginGUID = "com.rune580.riskofoptions";

  /// <summary>
  /// Not inlined, so references to RiskOfOptions types stay inside this method and are only
  /// resolved if it actually runs.
  /// </summary>
  [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.NoOptimization)]
  public static void Register(PluginConfig config) {
    ModSettingsManager.SetModDescription(
      "More item drops from monsters when the Artifact of Sacrifice is active.\n\n" +
      "Multiplayer: only the host needs the mod, and only the host's settings apply.");

    // The menu shows options in the order they are added here, not in the config file.
    ModSettingsManager.AddOption(new CheckBoxOption(config.Enabled));
    ModSettingsManager.AddOption(new SliderOption(config.BaseDropChance,
      Slider(0f, 100f, "{0:0.#}%")));
    ModSettingsManager.AddOption(new SliderOption(config.DropChanceMultiplier,
      Slider(0f, 20f, "x{0:0.##}")));
    ModSettingsManager.AddOption(new SliderOption(config.MaxDropChance,
      Slider(0f, 100f, "{0:0.#}%")));
    ModSettingsManager.AddOption(new CheckBoxOption(config.VerboseLogging));

    ModSettingsManager.AddOption(new SliderOption(config.EliteMultiplier,
      Slider(0f, 10f, "x{0:0.##}")));
    ModSettingsManager.AddOption(new SliderOption(config.BossMultiplier,
      Slider(0f, 10f, "x{0:0.##}")));

    ModSettingsManager.AddOption(new CheckBoxOption(config.StageScalingEnabled));
    ModSettingsManager.AddOption(new SliderOption(config.BonusPerStage,
      Slider(0f, 100f, "+{0:0.#}%")));
    ModSettingsManager.AddOption(new SliderOption(config.MaxStageBonus,
      Slider(0f, 1000f, "+{0:0}%")));

    ModSettingsManager.AddOption(new CheckBoxOption(config.PityEnabled));
    ModSettingsManager.AddOption(new IntSliderOption(config.KillsBeforeGuaranteedDrop,
      new IntSliderConfig { min = 1, max = 500 }));

    ModSettingsManager.AddOption(new CheckBoxOption(config.JackpotEnabled));
    ModSettingsManager.AddOption(new SliderOption(config.JackpotChance,
      Slider(0f, 100f, "{0:0.#}%")));
    ModSettingsManager.AddOption(new IntSliderOption(config.JackpotItemCount,
      new IntSliderConfig { min = 2, max = 20 }));
  }

  /// <summary>
  /// Builds a float slider config. The format fills {0} with the value, so "{0:0.#}%" shows 12.5 as
  /// 12.5% and "x{0:0.##}" shows 1.5 as x1.5.
  /// </summary>
  private static SliderConfig Slider(float min, float max, string format) {
    return new SliderConfig { min = min, max = max, FormatString = format };
  }
}
