/*
 * Binds every tunable value of the mod to the BepInEx config file and exposes the resulting
 * entries to the drop logic and the settings menu. All binding happens in the constructor, so the
 * entries exist as soon as the object does. The drop code reads each entry's Value on every kill,
 * so a changed setting applies from the next kill. Numeric entries carry AcceptableValueRange
 * bounds, and the RiskOfOptions sliders repeat those bounds.
 */
using BepInEx.Configuration;

namespace ExtendedSacrifice.Configuration;

/// <summary>
/// All user configurable values. Sections are numbered so the BepInEx config file keeps this order.
/// The RiskOfOptions menu order comes from the ModSettingsManager.AddOption calls in RiskOfOptionsCompat.Register.
/// Keep both in sync when adding or renaming options.
/// </summary>
internal sealed class PluginConfig {
  /// <summary>
  /// The key "Enabled" appears in four sections, and only the section name keeps those entries
  /// apart. Renaming a section means its previously saved values are no longer read.
  /// </summary>
  private const string GeneralSection = "1. General";
  private const string EliteBossSection = "2. Elites and Bosses";
  private const string StageScalingSection = "3. Stage Scaling";
  private const string PitySection = "4. Pity";
  private const string JackpotSection = "5. Jackpot";

  public PluginConfig(ConfigFile file) {
    Enabled = file.Bind(GeneralSection, "Enabled", true,
      "Enable the mod. When disabled, Sacrifice uses the vanilla drop logic.");

    BaseDropChance = file.Bind(GeneralSection, "Base Drop Chance", 5f,
      new ConfigDescription("Base drop chance in percent before any multiplier. Vanilla is 5.",
        new AcceptableValueRange<float>(0f, 100f)));

    // Multiplies the base chance, so the defaults give 5 × 2 = 10% before the elite, boss and
    // stage factors.
    DropChanceMultiplier = file.Bind(GeneralSection, "Drop Chance Multiplier", 2f,
      new ConfigDescription("Multiplier applied to the base drop chance. 1 = vanilla.",
        new AcceptableValueRange<float>(0f, 20f)));

    // Applied last, after the experience adjustment, as the upper end of a clamp whose lower end
    // is 0.
    MaxDropChance = file.Bind(GeneralSection, "Max Drop Chance", 100f,
      new ConfigDescription("Hard cap in percent on the final drop chance, after every bonus.",
        new AcceptableValueRange<float>(0f, 100f)));

    VerboseLogging = file.Bind(GeneralSection, "Verbose Logging", false,
      "Log every Sacrifice roll (monster, chance, result) to the BepInEx console. For troubleshooting.");

    EliteMultiplier = file.Bind(EliteBossSection, "Elite Multiplier", 1.5f,
      new ConfigDescription("Extra multiplier for elite monsters. 1 = no bonus.",
        new AcceptableValueRange<float>(0f, 10f)));

    // Elite and boss are checked separately, so with the defaults an elite boss gets 10 × 1.5 × 2
    // = 30%.
    BossMultiplier = file.Bind(EliteBossSection, "Boss Multiplier", 2f,
      new ConfigDescription("Extra multiplier for bosses and champions. Stacks with the elite multiplier. " +
                            "1 = no bonus.",
        new AcceptableValueRange<float>(0f, 10f)));

    StageScalingEnabled = file.Bind(StageScalingSection, "Enabled", true,
      "Increase the drop chance with every stage cleared.");

    BonusPerStage = file.Bind(StageScalingSection, "Bonus Per Stage", 10f,
      new ConfigDescription("Drop chance bonus in percent per stage cleared (10 = +10% of the chance per stage).",
        new AcceptableValueRange<float>(0f, 100f)));

    // The stage bonus is stageClearCount × BonusPerStage, capped by this value and then divided by
    // 100. With the defaults, 3 cleared stages give +30% (chance × 1.3), and from 10 stages on the
    // cap holds it at × 2.
    MaxStageBonus = file.Bind(StageScalingSection, "Max Stage Bonus", 100f,
      new ConfigDescription("Maximum total stage bonus in percent (100 = chance doubled at most).",
        new AcceptableValueRange<float>(0f, 1000f)));

    PityEnabled = file.Bind(PitySection, "Enabled", true,
      "Guarantee a drop after a streak of eligible kills without any drop.");

    // Compared with >= against the number of misses so far. With 40, the 41st kill after the last
    // drop is guaranteed; with 1, every kill that follows a miss drops.
    KillsBeforeGuaranteedDrop = file.Bind(PitySection, "Kills Before Guaranteed Drop", 40,
      new ConfigDescription(
        "Number of consecutive kills without a drop before the next kill is guaranteed to drop.",
        new AcceptableValueRange<int>(1, 500)));

    JackpotEnabled = file.Bind(JackpotSection, "Enabled", true,
      "Give each drop a small chance to burst into several items.");

    JackpotChance = file.Bind(JackpotSection, "Jackpot Chance", 2f,
      new ConfigDescription("Chance in percent that a drop becomes a jackpot.",
        new AcceptableValueRange<float>(0f, 100f)));

    // Items are spread evenly in a ring, 360 / count degrees apart, so the minimum of 2 puts them
    // 180° apart.
    JackpotItemCount = file.Bind(JackpotSection, "Jackpot Item Count", 3,
      new ConfigDescription("Number of items dropped by a jackpot.",
        new AcceptableValueRange<int>(2, 20)));
  }

  public ConfigEntry<bool> Enabled { get; }

  public ConfigEntry<float> BaseDropChance { get; }
  public ConfigEntry<float> DropChanceMultiplier { get; }
  public ConfigEntry<float> MaxDropChance { get; }
  public ConfigEntry<bool> VerboseLogging { get; }

  public ConfigEntry<float> EliteMultiplier { get; }
  public ConfigEntry<float> BossMultiplier { get; }

  public ConfigEntry<bool> StageScalingEnabled { get; }
  public ConfigEntry<float> BonusPerStage { get; }
  public ConfigEntry<float> MaxStageBonus { get; }

  public ConfigEntry<bool> PityEnabled { get; }
  public ConfigEntry<int> KillsBeforeGuaranteedDrop { get; }

  public ConfigEntry<bool> JackpotEnabled { get; }
  public ConfigEntry<float> JackpotChance { get; }
  public ConfigEntry<int> JackpotItemCount { get; }
}
