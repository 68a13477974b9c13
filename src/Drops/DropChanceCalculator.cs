using ExtendedSacrifice.Configuration;
using RoR2;
using UnityEngine;

namespace ExtendedSacrifice.Drops;

/// <summary>
/// Pure drop chance math, kept separate from the hooks so it stays easy to reason about.
/// </summary>
internal static class DropChanceCalculator {
  /// <summary>
  /// Clamped drop chance in percent for a kill.
  /// </summary>
  public static float Compute(PluginConfig config, CharacterBody victimBody, GameObject victimObject) {
    // With defaults, 5 × 2 = 10%. An elite boss gets 10 × 1.5 × 2 = 30%, and after 3 cleared
    // stages at 10% each, 30 × 1.3 = 39%, before the experience adjustment and the cap.
    var chance = config.BaseDropChance.Value * config.DropChanceMultiplier.Value;

    if (victimBody) {
      if (victimBody.isElite) {
        chance *= config.EliteMultiplier.Value;
      }
      if (victimBody.isBoss || victimBody.isChampion) {
        chance *= config.BossMultiplier.Value;
      }
    }

    // The bonus is a fraction, so 0 leaves the chance unchanged.
    chance *= 1f + GetStageBonus(config);

    chance = Util.GetExpAdjustedDropChancePercent(chance, victimObject);

    return Mathf.Clamp(chance, 0f, config.MaxDropChance.Value);
  }

  private static float GetStageBonus(PluginConfig config) {
    if (!config.StageScalingEnabled.Value || !Run.instance) {
      return 0f;
    }

    var bonus = Run.instance.stageClearCount * config.BonusPerStage.Value;
    // 12 clears × 10 = 120, capped at 100, gives 1.0, which doubles the chance.
    return Mathf.Min(bonus, config.MaxStageBonus.Value) / 100f;
  }
}
