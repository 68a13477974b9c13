using System;
using System.Collections.Generic;
using ExtendedSacrifice.Configuration;
using RoR2;
using UnityEngine;
using UnityEngine.Networking;

namespace ExtendedSacrifice.Drops;

/// <summary>
/// Replaces the vanilla Sacrifice roll with ours.
///
/// Multiplayer: this whole class is host-only. Plain clients drop nothing.
/// </summary>
internal sealed class SacrificeDropHandler {
  private readonly PluginConfig _config;
  private readonly PityTracker _pity;
  private readonly SacrificeDropRoller _roller;
  /// <summary>
  /// Victims already rolled through the death event. The guard removes each one when it sees the
  /// same death, so a death rolls once.
  /// </summary>
  private readonly HashSet<HealthComponent> _rolledVictims = [];
  private bool _warnedInterruptedDeath;

  public SacrificeDropHandler(PluginConfig config, PityTracker pity) {
    _config = config;
    _pity = pity;
    _roller = new SacrificeDropRoller(config, pity);
  }

  public void Hook() {
    // The vanilla hook and the death event both fire for a kill. Skipping vanilla while enabled
    // keeps one roll per kill.
    On.RoR2.Artifacts.SacrificeArtifactManager.OnServerCharacterDeath += SkipVanillaRoll;
    On.RoR2.HealthComponent.TakeDamageProcess += GuardTakeDamageProcess;
    GlobalEventManager.onCharacterDeathServer += OnCharacterDeathServer;
    Stage.onServerStageBegin += OnServerStageBegin;
    Stage.onStageStartGlobal += LogStageStatus;
    _pity.Hook();
  }

  public void Unhook() {
    On.RoR2.Artifacts.SacrificeArtifactManager.OnServerCharacterDeath -= SkipVanillaRoll;
    On.RoR2.HealthComponent.TakeDamageProcess -= GuardTakeDamageProcess;
    GlobalEventManager.onCharacterDeathServer -= OnCharacterDeathServer;
    Stage.onServerStageBegin -= OnServerStageBegin;
    Stage.onStageStartGlobal -= LogStageStatus;
    _pity.Unhook();
  }

  /// <summary>
  /// Suppresses the vanilla roll while the mod is enabled, so a kill never rolls twice.
  /// </summary>
  private void SkipVanillaRoll(On.RoR2.Artifacts.SacrificeArtifactManager.orig_OnServerCharacterDeath orig,
    DamageReport damageReport) {
    // When enabled, vanilla is skipped even when ShouldRoll is false, so no roll happens at all
    // then.
    if (!_config.Enabled.Value) {
      orig.Invoke(damageReport);
    }
  }

  private void OnCharacterDeathServer(DamageReport damageReport) {
    if (!ShouldRoll() || !damageReport.victim) {
      return;
    }
    // Added before rolling, because the guard's finally block runs after this event and looks the
    // victim up.
    _rolledVictims.Add(damageReport.victim);
    SafeRoll(damageReport);
  }

  /// <summary>
  /// Catches deaths whose death event is cancelled by another mod's exception.
  /// Runs the original, then rolls if the victim died during this hit and was not rolled already.
  /// </summary>
  private void GuardTakeDamageProcess(On.RoR2.HealthComponent.orig_TakeDamageProcess orig, HealthComponent self,
    DamageInfo damageInfo) {
    // Captured before orig, which lowers health and may kill. The health before the hit feeds the
    // rebuilt report.
    var wasAlive = self.alive;
    var combinedHealthBefore = self.combinedHealth;
    try {
      orig.Invoke(self, damageInfo);
    } finally {
      if (wasAlive && !self.alive) {
        OnDiedDuringHit(self, damageInfo, combinedHealthBefore);
      }
    }
  }

  /// <summary>
  /// Remove both checks and clears the entry, so the set only holds deaths whose hit has not
  /// finished yet.
  /// </summary>
  private void OnDiedDuringHit(HealthComponent victim, DamageInfo damageInfo, float combinedHealthBefore) {
    // A normal kill rolled already in OnCharacterDeathServer.
    if (_rolledVictims.Remove(victim) || !ShouldRoll()) {
      return;
    }

    // Warns once per handler lifetime, so repeated failures don't flood the log.
    if (!_warnedInterruptedDeath) {
      _warnedInterruptedDeath = true;
      Log.Warning(
        $"Death of {victim.name} was interrupted by another mod's error (see the stack trace above); Sacrifice drops are rolled anyway. Further occurrences are only logged with Verbose Logging.");
    } else if (_config.VerboseLogging.Value) {
      Log.Info($"Death of {victim.name} interrupted by another mod, rolling anyway.");
    }

    // The report is rebuilt from the hit because the death event that would have supplied one
    // never ran.
    SafeRoll(new DamageReport(damageInfo, victim, damageInfo.damage, combinedHealthBefore));
  }

  private void OnServerStageBegin(Stage stage) {
    // Drops entries for deaths that never reached the guard, so the set can't grow across stages.
    _rolledVictims.Clear();
  }

  /// <summary>
  /// Logs on every stage whether the mod is enabled, the host is active and Sacrifice is on.
  /// </summary>
  private void LogStageStatus(Stage stage) {
    Log.Info($"Stage {stage.sceneDef?.cachedName}: mod enabled: {_config.Enabled.Value}, host: {NetworkServer.active}, " +
             $"Sacrifice active: {IsSacrificeActive()} -> drops handled here: {ShouldRoll()}");
  }

  /// <summary>
  /// Host only. Plain clients drop nothing, their kills run on the host's simulation.
  /// </summary>
  private bool ShouldRoll() {
    // Read on every kill, so toggling a setting or the artifact mid run applies at once.
    return _config.Enabled.Value && NetworkServer.active && IsSacrificeActive();
  }

  /// <summary>
  /// Mirrors the vanilla guard, Sacrifice can be switched on and off mid run.
  /// </summary>
  private static bool IsSacrificeActive() {
    return RunArtifactManager.instance &&
           RunArtifactManager.instance.IsArtifactEnabled(RoR2Content.Artifacts.sacrificeArtifactDef);
  }

  /// <summary>
  /// Keeps a failing roll from breaking the death handling.
  /// </summary>
  private void SafeRoll(DamageReport damageReport) {
    try {
      _roller.Roll(damageReport);
    } catch (Exception ex) {
      // Swallowed and logged, so the caller's death handling continues.
      Log.Error($"Sacrifice drop roll failed: {ex}");
    }
  }
}
