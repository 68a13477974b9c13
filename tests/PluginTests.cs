/*
 * Checks the plug-in end to end on the host built by HostTest: each test loads the plug-in,
 * changes settings through the bound entries, kills spawned monsters, then reads the created
 * droplets, the vanilla-roll counter and the captured console. Because droplets, menu options and
 * the death event are static, tests measure what is new since their own start and restore what
 * they change.
 */
using BepInEx.Bootstrap;
using BepInEx.Configuration;
using RiskOfOptions;
using RiskOfOptions.Options;
using RoR2;
using Xunit;

namespace ExtendedSacrifice.Tests;

/// <summary>One test a job of the plug-in, driven as the loader and the game drive it.</summary>
public class PluginTests : HostTest {
  /// <summary>
  /// Expected "section/key" pairs in binding order, shared by the config-file test and the menu
  /// test so both stay in step.
  /// </summary>
  private static readonly string[] SettingsInOrder = [
    "1. General/Enabled", "1. General/Base Drop Chance", "1. General/Drop Chance Multiplier",
    "1. General/Max Drop Chance", "1. General/Verbose Logging", "2. Elites and Bosses/Elite Multiplier",
    "2. Elites and Bosses/Boss Multiplier", "3. Stage Scaling/Enabled", "3. Stage Scaling/Bonus Per Stage",
    "3. Stage Scaling/Max Stage Bonus", "4. Pity/Enabled", "4. Pity/Kills Before Guaranteed Drop",
    "5. Jackpot/Enabled", "5. Jackpot/Jackpot Chance", "5. Jackpot/Jackpot Item Count"
  ];

  [Fact]
  public void AwakeBindsTheSettingsIntoTheConfigFileAndOnDestroyHandsKillsBackToVanilla() {
    Load();
    var section = "";
    var bound = new List<string>();
    // Dropping blank and '#' lines leaves section headers and "key = value" lines, so splitting on
    // " = " yields each key.
    foreach (var line in File.ReadAllLines(ConfigPath).Where(l => l.Length > 0 && l[0] != '#')) {
      if (line[0] == '[') {
        section = line.Trim('[', ']');
      } else {
        bound.Add($"{section}/{line.Split(" = ")[0]}");
      }
    }
    Assert.Equal(SettingsInOrder, bound);

    // A 100% chance makes a drop certain if the plug-in still handled kills; after OnDestroy there
    // is none and the counting hook runs once, so the kill reached the vanilla roll.
    Settings.BaseDropChance.Value = 100f;
    Plugin.OnDestroy();
    Kill(Spawn());
    Assert.Empty(Droplets);
    Assert.Equal(1, VanillaRolls);
  }

  [Fact]
  public void TheMenuGetsEveryOptionInOrderWithTheConfigBoundsOnlyWhenRiskOfOptionsIsLoaded() {
    // The option list is static and keeps earlier tests' options, so only those added after this
    // count are compared.
    var before = ModSettingsManager.Options.Count;
    Load();
    Assert.Equal(before, ModSettingsManager.Options.Count);
    Plugin.OnDestroy();

    Chainloader.PluginInfos["com.rune580.riskofoptions"] = new PluginInfo();
    Load();
    var options = ModSettingsManager.Options.Skip(before).ToList();
    Assert.Equal(SettingsInOrder, options.Select(o => $"{o.Entry.Definition.Section}/{o.Entry.Definition.Key}"));
    foreach (var option in options) {
      // Only sliders carry a range; checkbox options fall through the switch unchecked.
      var range = option.Entry.Description.AcceptableValues;
      switch (option) {
        case SliderOption slider:
          var floats = (AcceptableValueRange<float>)range;
          Assert.Equal((floats.MinValue, floats.MaxValue), (slider.Config.min, slider.Config.max));
          break;
        case IntSliderOption slider:
          var ints = (AcceptableValueRange<int>)range;
          Assert.Equal((ints.MinValue, ints.MaxValue), (slider.Config.min, slider.Config.max));
          break;
      }
    }
  }

  [Fact]
  public void AKillDropsOneItemAtTheVictimInsteadOfTheVanillaRollUnlessDisabled() {
    Load();
    Settings.BaseDropChance.Value = 100f;
    var victim = Spawn();
    Kill(victim);
    var droplet = Assert.Single(Droplets);
    Assert.Equal(victim.corePosition, droplet.position);
    // Straight up: no horizontal part and a positive y.
    Assert.Equal((0f, 0f), (droplet.velocity.x, droplet.velocity.z));
    Assert.True(droplet.velocity.y > 0f);
    Assert.Equal(0, VanillaRolls);

    Settings.Enabled.Value = false;
    Kill(Spawn());
    Assert.Single(Droplets);
    Assert.Equal(1, VanillaRolls);
  }

  [Fact]
  public void PityGuaranteesADropAfterTheStreakAndANewRunResetsIt() {
    Load();
    Settings.BaseDropChance.Value = 0f;
    // With no chance at all, kills one to three drop nothing and the fourth is the guaranteed
    // drop.
    Settings.KillsBeforeGuaranteedDrop.Value = 3;
    for (var i = 0; i < 3; i++) {
      Kill(Spawn());
    }
    Assert.Empty(Droplets);
    Kill(Spawn());
    Assert.Single(Droplets);

    // Without a reset, this miss plus the three below would be four misses in a row and the third
    // kill of the new run would drop.
    Kill(Spawn());
    StartRun();
    for (var i = 0; i < 3; i++) {
      Kill(Spawn());
    }
    Assert.Single(Droplets);
  }

  [Fact]
  public void AJackpotDropsItsCountInARingAQuarterTurnApart() {
    Load();
    Settings.BaseDropChance.Value = 100f;
    Settings.JackpotChance.Value = 100f;
    Settings.JackpotItemCount.Value = 4;
    Kill(Spawn());
    var velocities = Droplets.Select(d => d.velocity).ToList();
    Assert.Equal(4, velocities.Count);
    // Consecutive droplets share a speed, have a horizontal part longer than 1, and have
    // perpendicular horizontal parts, as four items a quarter turn apart give.
    for (var i = 1; i < velocities.Count; i++) {
      var (a, b) = (velocities[i - 1], velocities[i]);
      Assert.Equal(a.magnitude, b.magnitude, 3);
      Assert.True(a.x * a.x + a.z * a.z > 1f);
      Assert.Equal(0f, a.x * b.x + a.z * b.z, 3);
    }
  }

  [Fact]
  public void AnInterruptedDeathStillRollsOnceAndAReachedOneIsNotRolledAgain() {
    Action<DamageReport> otherMod = _ => throw new InvalidOperationException("another mod's error");
    GlobalEventManager.onCharacterDeathServer += otherMod;
    try {
      Load();
      Settings.BaseDropChance.Value = 100f;
      // otherMod was added before Load, so the event calls it first and its throw stops the event
      // before the plug-in's handler, yet the kill still drops once.
      Assert.Throws<InvalidOperationException>(() => Kill(Spawn()));
      Assert.Single(Droplets);

      // Now after the plug-in's handler, so the event reaches it first.
      GlobalEventManager.onCharacterDeathServer -= otherMod;
      GlobalEventManager.onCharacterDeathServer += otherMod;
      Assert.Throws<InvalidOperationException>(() => Kill(Spawn()));
      // Only one new droplet, so the kill that reached the plug-in's handler was not rolled a
      // second time.
      Assert.Equal(2, Droplets.Count);
    } finally {
      // Removed in finally so the throwing handler does not stay on the static event and break
      // later tests.
      GlobalEventManager.onCharacterDeathServer -= otherMod;
    }
  }

  [Fact]
  public void EachStageLogsItsStatusAndVerboseLoggingLogsEachRoll() {
    Load();
    Stage.Begin("stage2");
    Assert.Contains("[Info: ExtendedSacrifice] Stage stage2: mod enabled: True, host: True, Sacrifice active: True " +
                    "-> drops handled here: True", ConsoleText);

    Kill(Spawn());
    // With verbose logging off a kill logs nothing, so the roll line appears only after the
    // switch.
    Assert.DoesNotContain("Kill Lemurian", ConsoleText);
    Settings.VerboseLogging.Value = true;
    Kill(Spawn());
    Assert.Contains("Kill Lemurian (elite: False, boss: False", ConsoleText);
  }
}
