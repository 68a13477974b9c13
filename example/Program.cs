// Stand-in for the BepInEx loader and the game: loads the plug-in as the loader does, prints the
// settings menu, then plays a run with Sacrifice on, on the host. Each argument is a kill
// (monster, elite, boss, elite-boss) or a cleared stage (stage).
using System;
using System.Linq;
using BepInEx.Bootstrap;
using ExtendedSacrifice;
using RiskOfOptions;
using RiskOfOptions.Options;
using RoR2;
using RoR2.Artifacts;
using UnityEngine;
using UnityEngine.Networking;

// The loader: RiskOfOptions is installed, then the plug-in wakes.
Chainloader.PluginInfos["com.rune580.riskofoptions"] = new PluginInfo();
var plugin = new ExtendedSacrificePlugin();
plugin.Awake();

// The settings menu.
Console.WriteLine(ModSettingsManager.ModDescription);
foreach (var option in ModSettingsManager.Options) {
  var entry = option.Entry;
  var slider = option switch {
    SliderOption s => $" (slider {s.Config.min} to {s.Config.max}, shown as {string.Format(s.Config.FormatString, entry.BoxedValue)})",
    IntSliderOption s => $" (slider {s.Config.min} to {s.Config.max})",
    _ => ""
  };
  Console.WriteLine($"[{entry.Definition.Section}] {entry.Definition.Key} = {entry.BoxedValue}{slider}");
}

// The game, on the host: a run with Sacrifice on and its drop table loaded.
NetworkServer.active = true;
SacrificeArtifactManager.dropTable = new PickupDropTable(
  new PickupIndex("Syringe"), new PickupIndex("Lens"), new PickupIndex("Hoof"), new PickupIndex("Behemoth"));
var run = Run.Begin((ulong)DateTime.Now.Ticks);
RunArtifactManager.instance.SetArtifactEnabled(RoR2Content.Artifacts.sacrificeArtifactDef, true);
Stage.Begin("stage1");
var player = CharacterBody.Spawn("Commando", TeamIndex.Player, default, 100f);

for (var i = 0; i < args.Length; i++) {
  var word = args[i];
  if (word == "stage") {
    run.stageClearCount++;
    Stage.Begin($"stage{run.stageClearCount + 1}");
    continue;
  }
  if (word is not ("monster" or "elite" or "boss" or "elite-boss")) {
    Console.WriteLine($"Unknown argument '{word}', skipped.");
    continue;
  }
  var monster = CharacterBody.Spawn(word, TeamIndex.Monster, new Vector3(10f * i, 0f, 5f), 50f);
  monster.isElite = word.StartsWith("elite");
  monster.isBoss = word.EndsWith("boss");
  var before = PickupDropletController.createdDroplets.Count;
  Console.WriteLine($"Killed {word} at {monster.corePosition}.");
  monster.healthComponent.TakeDamage(new DamageInfo { attacker = player.gameObject, damage = 100f });
  foreach (var (pickup, position, velocity) in PickupDropletController.createdDroplets.Skip(before)) {
    Console.WriteLine($"  Droplet {pickup} at {position}, velocity {velocity}");
  }
}

// The loader at exit.
plugin.OnDestroy();
