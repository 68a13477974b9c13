/*
 * Checks the drop rules through the HostTest helpers: how the chance adds up and is capped, when
 * kills are never rolled, which kills feed the guaranteed-drop streak, and that a missing drop
 * table logs one warning.
 */
using ExtendedSacrifice.Drops;
using RoR2;
using RoR2.Artifacts;
using UnityEngine.Networking;
using Xunit;

namespace ExtendedSacrifice.Tests;

/// <summary>The rules that the jobs rest on.</summary>
public class RuleTests : HostTest {
  [Fact]
  public void DropChanceStacksTheEliteBossAndStageBonusesUnderTheirCaps() {
    Load();
    var body = Spawn();
    float Chance() => DropChanceCalculator.Compute(Settings, body, body.gameObject);
    Assert.Equal(10f, Chance(), 3);
    body.isElite = true;
    body.isBoss = true;
    Assert.Equal(30f, Chance(), 3);
    Run.instance.stageClearCount = 3;
    // Three clears raise the elite-and-boss 30 to 39.
    Assert.Equal(39f, Chance(), 3);
    Run.instance.stageClearCount = 20;
    // Twenty clears reach only 60, so a cap applies even before MaxDropChance is lowered.
    Assert.Equal(60f, Chance(), 3);
    Settings.MaxDropChance.Value = 50f;
    Assert.Equal(50f, Chance(), 3);
  }

  [Fact]
  public void NothingIsRolledOnAClientOrWhileSacrificeIsOff() {
    Load();
    Settings.BaseDropChance.Value = 100f;
    NetworkServer.active = false;
    Kill(Spawn());
    // The server is back on, so only sacrifice being off stops the second kill.
    NetworkServer.active = true;
    RunArtifactManager.instance.SetArtifactEnabled(RoR2Content.Artifacts.sacrificeArtifactDef, false);
    Kill(Spawn());
    Assert.Empty(Droplets);
  }

  [Fact]
  public void OnlyKillsByAnotherTeamOrOfNobodysMinionCountTowardThePityStreak() {
    Load();
    // With a zero base chance, a droplet can come only from the streak, here set to one miss.
    Settings.BaseDropChance.Value = 0f;
    Settings.KillsBeforeGuaranteedDrop.Value = 1;
    var owner = Spawn().GetComponent<CharacterMaster>();
    CharacterBody Minion() {
      var minion = Spawn();
      minion.GetComponent<CharacterMaster>().minionOwnership.ownerMaster = owner;
      return minion;
    }

    Kill(Minion(), TeamIndex.Monster); // not counted
    Kill(Spawn(), TeamIndex.Monster); // counted: a miss
    Assert.Empty(Droplets);
    Kill(Minion(), TeamIndex.Player); // counted: guaranteed by the one miss
    Assert.Single(Droplets);
  }

  [Fact]
  public void WithoutADropTableNothingDropsAndOneWarningIsLogged() {
    SacrificeArtifactManager.dropTable = null;
    Load();
    Settings.BaseDropChance.Value = 100f;
    Kill(Spawn());
    Kill(Spawn());
    Assert.Empty(Droplets);
    // Split gives 2 pieces when the text appears exactly once.
    Assert.Equal(2, ConsoleText.Split("drop table is not loaded").Length);
  }
}
