// Stand-in for the game's assemblies (a host, not rebuilt): the members the plug-in calls, and the
// game's part that the example and the tests drive on the host: start a run, switch Sacrifice on,
// begin a stage, spawn a character and hit it until it dies.
using System;
using System.Collections.Generic;
using RoR2.Artifacts;
using UnityEngine;
using UnityEngine.Networking;

namespace RoR2 {
  public enum TeamIndex {
    None = -1,
    Player,
    Monster
  }

  public class CharacterBody : MonoBehaviour {
    public bool isElite;
    public bool isBoss;
    public bool isChampion;
    public Vector3 corePosition;
    public TeamIndex teamIndex;

    public HealthComponent healthComponent => GetComponent<HealthComponent>();

    public string GetDisplayName() => name;

    /// <summary>A living character of the team at position, with its master and health.</summary>
    public static CharacterBody Spawn(string name, TeamIndex teamIndex, Vector3 position, float health) {
      var bodyObject = new GameObject(name);
      bodyObject.AddComponent<CharacterMaster>();
      bodyObject.AddComponent<HealthComponent>().combinedHealth = health;
      var body = bodyObject.AddComponent<CharacterBody>();
      body.teamIndex = teamIndex;
      body.corePosition = position;
      return body;
    }
  }

  public class CharacterMaster : MonoBehaviour {
    public readonly MinionOwnership minionOwnership = new();
  }

  public class MinionOwnership {
    /// <summary>The master this one is a minion of, or null.</summary>
    public CharacterMaster ownerMaster;
  }

  public class DeathRewards : MonoBehaviour {
    public int spawnValue;
  }

  public class HealthComponent : MonoBehaviour {
    public float combinedHealth;

    public bool alive => combinedHealth > 0f;

    public void TakeDamage(DamageInfo damageInfo) {
      On.RoR2.HealthComponent.Wrap(TakeDamageProcess)(this, damageInfo);
    }

    /// <summary>Lowers health. A hit that kills reports the death, on the host only.</summary>
    private static void TakeDamageProcess(HealthComponent self, DamageInfo damageInfo) {
      if (!self.alive) {
        return;
      }
      var combinedHealthBefore = self.combinedHealth;
      self.combinedHealth = Math.Max(0f, combinedHealthBefore - damageInfo.damage);
      if (!self.alive && NetworkServer.active) {
        GlobalEventManager.OnCharacterDeath(new DamageReport(damageInfo, self, damageInfo.damage, combinedHealthBefore));
      }
    }
  }

  public class DamageInfo {
    public GameObject attacker;
    public float damage;
  }

  public class DamageReport {
    public readonly HealthComponent victim;
    public readonly CharacterBody victimBody;
    public readonly CharacterMaster victimMaster;
    public readonly TeamIndex victimTeamIndex;
    public readonly TeamIndex attackerTeamIndex;

    public DamageReport(DamageInfo damageInfo, HealthComponent victim, float damageDealt,
      float combinedHealthBeforeDamage) {
      this.victim = victim;
      victimBody = victim.GetComponent<CharacterBody>();
      victimMaster = victim.GetComponent<CharacterMaster>();
      victimTeamIndex = victimBody ? victimBody.teamIndex : TeamIndex.None;
      var attackerBody = damageInfo.attacker ? damageInfo.attacker.GetComponent<CharacterBody>() : null;
      attackerTeamIndex = attackerBody ? attackerBody.teamIndex : TeamIndex.None;
    }
  }

  public static class GlobalEventManager {
    public static event Action<DamageReport> onCharacterDeathServer;

    /// <summary>The vanilla Sacrifice roll, then every handler of the death event.</summary>
    internal static void OnCharacterDeath(DamageReport damageReport) {
      SacrificeArtifactManager.OnCharacterDeath(damageReport);
      onCharacterDeathServer?.Invoke(damageReport);
    }
  }

  public class SceneDef : UnityEngine.Object {
    public string cachedName;
  }

  public class Stage : MonoBehaviour {
    public static event Action<Stage> onServerStageBegin;
    public static event Action<Stage> onStageStartGlobal;

    public SceneDef sceneDef;

    /// <summary>Begins a stage of the scene: the server's event on the host, then every peer's.</summary>
    public static void Begin(string sceneName) {
      var stage = new GameObject(sceneName).AddComponent<Stage>();
      stage.sceneDef = new SceneDef { cachedName = sceneName };
      if (NetworkServer.active) {
        onServerStageBegin?.Invoke(stage);
      }
      onStageStartGlobal?.Invoke(stage);
    }
  }

  public class Run : MonoBehaviour {
    public static event Action<Run> onRunStartGlobal;

    public static Run instance { get; private set; }

    public int stageClearCount;

    /// <summary>Starts a new run from the seed, with no artifact on.</summary>
    public static Run Begin(ulong seed) {
      instance = new GameObject("Run").AddComponent<Run>();
      RunArtifactManager.instance = instance.gameObject.AddComponent<RunArtifactManager>();
      SacrificeArtifactManager.treasureRng = new Xoroshiro128Plus(seed);
      onRunStartGlobal?.Invoke(instance);
      return instance;
    }
  }

  public class ArtifactDef : UnityEngine.Object {
  }

  public static class RoR2Content {
    public static class Artifacts {
      public static readonly ArtifactDef sacrificeArtifactDef = new();
    }
  }

  public class RunArtifactManager : MonoBehaviour {
    private readonly HashSet<ArtifactDef> _enabled = new();

    public static RunArtifactManager instance { get; internal set; }

    public bool IsArtifactEnabled(ArtifactDef artifactDef) => _enabled.Contains(artifactDef);

    public void SetArtifactEnabled(ArtifactDef artifactDef, bool enabled) {
      if (enabled) {
        _enabled.Add(artifactDef);
      } else {
        _enabled.Remove(artifactDef);
      }
    }
  }

  public static class Util {
    /// <summary>True with the chance in percent.</summary>
    public static bool CheckRoll(float percentChance) => UnityEngine.Random.Range(0f, 100f) < percentChance;

    /// <summary>
    /// The game lowers the chance for a victim worth little experience. Characters here carry no
    /// experience, so the chance stays as it is.
    /// </summary>
    public static float GetExpAdjustedDropChancePercent(float baseChancePercent, GameObject characterBodyObject) =>
      baseChancePercent;
  }

  /// <summary>A seeded generator. The game's own algorithm is not needed here.</summary>
  public class Xoroshiro128Plus {
    private readonly System.Random _random;

    public Xoroshiro128Plus(ulong seed) {
      _random = new System.Random(seed.GetHashCode());
    }

    public int RangeInt(int minInclusive, int maxExclusive) => _random.Next(minInclusive, maxExclusive);
  }

  public readonly struct PickupIndex {
    private readonly string _name;

    public PickupIndex(string name) {
      _name = name;
    }

    public bool isValid => _name != null;

    public override string ToString() => _name ?? "none";
  }

  public class PickupDropTable : UnityEngine.Object {
    private readonly PickupIndex[] _pickups;

    public PickupDropTable(params PickupIndex[] pickups) {
      _pickups = pickups;
    }

    /// <summary>One of the table's pickups, drawn with rng; an invalid one from an empty table.</summary>
    public PickupIndex GeneratePickup(Xoroshiro128Plus rng) =>
      _pickups.Length == 0 ? default : _pickups[rng.RangeInt(0, _pickups.Length)];
  }

  public static class PickupDropletController {
    /// <summary>Every droplet created, in order: its pickup, where it starts and how it is launched.</summary>
    public static readonly List<(PickupIndex pickup, Vector3 position, Vector3 velocity)> createdDroplets = new();

    public static void CreatePickupDroplet(PickupIndex pickupIndex, Vector3 position, Vector3 velocity,
      bool isTemporary) {
      createdDroplets.Add((pickupIndex, position, velocity));
    }
  }
}

namespace RoR2.Artifacts {
  public static class SacrificeArtifactManager {
    /// <summary>What Sacrifice drops from; null until the game has loaded it.</summary>
    public static PickupDropTable dropTable;
    public static Xoroshiro128Plus treasureRng;

    /// <summary>Runs the vanilla roll through its hooks while Sacrifice is on.</summary>
    internal static void OnCharacterDeath(DamageReport damageReport) {
      if (RunArtifactManager.instance &&
          RunArtifactManager.instance.IsArtifactEnabled(RoR2Content.Artifacts.sacrificeArtifactDef)) {
        On.RoR2.Artifacts.SacrificeArtifactManager.Wrap(OnServerCharacterDeath)(damageReport);
      }
    }

    /// <summary>The vanilla roll: a 5% chance that the victim drops one pickup, launched upward.</summary>
    private static void OnServerCharacterDeath(DamageReport damageReport) {
      if (!damageReport.victimBody || !dropTable ||
          !Util.CheckRoll(Util.GetExpAdjustedDropChancePercent(5f, damageReport.victim.gameObject))) {
        return;
      }
      var pickup = dropTable.GeneratePickup(treasureRng);
      if (pickup.isValid) {
        PickupDropletController.CreatePickupDroplet(pickup, damageReport.victimBody.corePosition, Vector3.up * 20f,
          false);
      }
    }
  }
}
