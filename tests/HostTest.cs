using BepInEx.Bootstrap;
using ExtendedSacrifice.Configuration;
using RoR2;
using RoR2.Artifacts;
using UnityEngine;
using UnityEngine.Networking;
using Xunit;

// The game, the loader and the console are one for all tests, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ExtendedSacrifice.Tests;

/// <summary>
/// Plays the loader and the host: a run with Sacrifice on, its drop table loaded and a first stage
/// begun; the console captured; and the vanilla roll counted where it would run, instead of rolled.
/// </summary>
public abstract class HostTest : IDisposable {
  protected const string ConfigPath = "BepInEx/config/Vallaza.ExtendedSacrifice.cfg";

  private readonly TextWriter _stdout = Console.Out;
  private readonly StringWriter _console = new();
  protected ExtendedSacrificePlugin Plugin;
  protected int VanillaRolls;

  protected HostTest() {
    if (File.Exists(ConfigPath)) {
      File.Delete(ConfigPath);
    }
    Console.SetOut(_console);
    Chainloader.PluginInfos.Clear();
    PickupDropletController.createdDroplets.Clear();
    NetworkServer.active = true;
    SacrificeArtifactManager.dropTable = new PickupDropTable(new PickupIndex("Syringe"));
    On.RoR2.Artifacts.SacrificeArtifactManager.OnServerCharacterDeath += CountVanillaRoll;
    StartRun();
  }

  /// <summary>The entries that the plug-in's Config bound.</summary>
  private protected PluginConfig Settings { get; private set; }

  protected string ConsoleText => _console.ToString();

  protected static List<(PickupIndex pickup, Vector3 position, Vector3 velocity)> Droplets =>
    PickupDropletController.createdDroplets;

  protected static void StartRun() {
    Run.Begin(1);
    RunArtifactManager.instance.SetArtifactEnabled(RoR2Content.Artifacts.sacrificeArtifactDef, true);
    Stage.Begin("stage1");
  }

  /// <summary>As the loader: creates the plug-in and calls Awake. Jackpots off, so a drop is one droplet.</summary>
  protected void Load() {
    Plugin = new ExtendedSacrificePlugin();
    Plugin.Awake();
    Settings = new PluginConfig(Plugin.Config);
    Settings.JackpotChance.Value = 0f;
  }

  protected static CharacterBody Spawn() => CharacterBody.Spawn("Lemurian", TeamIndex.Monster, new Vector3(1f, 2f, 3f), 10f);

  /// <summary>A killing hit from a character of the attacker's team.</summary>
  protected static void Kill(CharacterBody victim, TeamIndex attackerTeam = TeamIndex.Player) {
    var attacker = CharacterBody.Spawn("Commando", attackerTeam, default, 100f);
    victim.healthComponent.TakeDamage(new DamageInfo { attacker = attacker.gameObject, damage = 100f });
  }

  private void CountVanillaRoll(On.RoR2.Artifacts.SacrificeArtifactManager.orig_OnServerCharacterDeath orig,
    DamageReport damageReport) {
    VanillaRolls++;
  }

  public void Dispose() {
    Plugin?.OnDestroy();
    On.RoR2.Artifacts.SacrificeArtifactManager.OnServerCharacterDeath -= CountVanillaRoll;
    Console.SetOut(_stdout);
  }
}
