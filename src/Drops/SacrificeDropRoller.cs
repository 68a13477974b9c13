/*
 * Decides for each eligible kill whether Sacrifice drops an item, and spawns it. Roll first
 * filters the kill, then takes the chance from DropChanceCalculator. It lets the PityTracker
 * shared with the handler force a drop after a streak of misses, and can turn a drop into a
 * jackpot ring. Every eligible kill either increments or resets the pity streak. Items come from
 * the vanilla Sacrifice drop table using its treasure RNG.
 */
using ExtendedSacrifice.Configuration;
using RoR2;
using RoR2.Artifacts;
using UnityEngine;

namespace ExtendedSacrifice.Drops;

internal sealed class SacrificeDropRoller {
  // Launch speeds for a single drop and the jackpot ring. The jackpot reaches further so its items separate.
  private const float DropUpwardSpeed = 20f;
  private const float JackpotUpwardSpeed = 30f;
  private const float JackpotSpreadSpeed = 6f;

  private readonly PluginConfig _config;
  private readonly PityTracker _pity;
  private bool _warnedMissingDropTable;

  public SacrificeDropRoller(PluginConfig config, PityTracker pity) {
    _config = config;
    _pity = pity;
  }

  /// <summary>
  /// Rolls the drop for an eligible kill. Unrelated to whether Sacrifice is active.
  /// </summary>
  public void Roll(DamageReport damageReport) {
    if (!IsEligible(damageReport)) {
      return;
    }

    var victimBody = damageReport.victimBody;
    var dropChance = DropChanceCalculator.Compute(_config, victimBody, damageReport.victim.gameObject);
    // Pity uses the streak counted before this kill, and a guaranteed drop skips the random roll.
    var guaranteedByPity = _config.PityEnabled.Value && _pity.IsGuaranteed(_config.KillsBeforeGuaranteedDrop.Value);
    var isDropping = guaranteedByPity || Util.CheckRoll(dropChance);
    var isJackpot = isDropping && _config.JackpotEnabled.Value && Util.CheckRoll(_config.JackpotChance.Value);

    if (_config.VerboseLogging.Value) {
      var rewards = victimBody.GetComponent<DeathRewards>();
      var spawnValue = rewards ? rewards.spawnValue : 0;
      Log.Info($"Kill {victimBody.GetDisplayName()} (elite: {victimBody.isElite}, boss: {victimBody.isBoss || victimBody.isChampion}, " +
               $"spawnValue: {spawnValue}) chance: {dropChance:0.##}%, misses: {_pity.KillsWithoutDrop}, " +
               $"dropped: {isDropping}, guaranteed: {guaranteedByPity}, jackpot: {isJackpot}");
    }

    if (!isDropping) {
      _pity.RegisterMiss();
      return;
    }

    // The streak resets before any item is created, so a kill counts as a drop even when the table
    // yields nothing.
    _pity.RegisterDrop();

    var position = victimBody.corePosition;

    if (isJackpot) {
      DropJackpot(position, _config.JackpotItemCount.Value);
      return;
    }

    TryDrop(position, Vector3.up * DropUpwardSpeed);
  }

  private static bool IsEligible(DamageReport damageReport) {
    if (!damageReport.victimMaster || !damageReport.victimBody || !damageReport.victim) {
      return false;
    }

    if (damageReport.attackerTeamIndex != damageReport.victimTeamIndex) {
      return true;
    }

    // Same team kills only count when the victim is nobody's minion.
    return !damageReport.victimMaster.minionOwnership.ownerMaster;
  }

  /// <summary>
  /// Starts from (0, 30, 6) turned by a random angle, then rotates that vector by 360 / count
  /// degrees for each item. With 3 items the launches point 120° apart, all with the same upward
  /// speed of 30.
  /// </summary>
  private void DropJackpot(Vector3 position, int count) {
    var step = Quaternion.AngleAxis(360f / count, Vector3.up);

    // A ring with a per item twist, the opening angle is random each kill.
    var velocity = Quaternion.AngleAxis(Random.Range(0f, 360f), Vector3.up) *
                   (Vector3.up * JackpotUpwardSpeed + Vector3.forward * JackpotSpreadSpeed);

    for (var i = 0; i < count; i++) {
      TryDrop(position, velocity);
      velocity = step * velocity;
    }
  }

  /// <summary>
  /// Same drop pipeline as the vanilla handler.
  /// </summary>
  private void TryDrop(Vector3 position, Vector3 velocity) {
    var dropTable = SacrificeArtifactManager.dropTable;

    // Warns once per roller instance and then returns silently, since every later kill would hit
    // the same missing table.
    if (!dropTable) {
      if (!_warnedMissingDropTable) {
        _warnedMissingDropTable = true;
        Log.Warning("Sacrifice drop table is not loaded, no item can drop.");
      }
      return;
    }

    var pickup = dropTable.GeneratePickup(SacrificeArtifactManager.treasureRng);
    if (pickup.isValid) {
      PickupDropletController.CreatePickupDroplet(pickup, position, velocity, false);
    } else if (_config.VerboseLogging.Value) {
      Log.Warning("Sacrifice drop table returned no valid pickup.");
    }
  }
}
