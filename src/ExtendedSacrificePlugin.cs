/*
 * Plugin entry point. Awake sets up logging, binds the config, adds the RiskOfOptions menu when
 * that plugin is loaded, and then wires the drop handler into the game's events. OnDestroy removes
 * those hooks.
 */
using BepInEx;
using BepInEx.Bootstrap;
using ExtendedSacrifice.Compatibility;
using ExtendedSacrifice.Configuration;
using ExtendedSacrifice.Drops;

namespace ExtendedSacrifice;

/// <summary>
/// Soft dependency: the plugin loads after RiskOfOptions when it is installed, but also runs
/// without it.
/// </summary>
[BepInDependency("com.rune580.riskofoptions", BepInDependency.DependencyFlags.SoftDependency)]
[BepInPlugin(PluginGUID, PluginName, PluginVersion)]
public class ExtendedSacrificePlugin : BaseUnityPlugin {
  public const string PluginGUID = "Vallaza.ExtendedSacrifice";
  public const string PluginAuthor = "Vallaza";
  public const string PluginName = "ExtendedSacrifice";
  public const string PluginVersion = "1.0.0";

  private SacrificeDropHandler _dropHandler;

  public void Awake() {
    Log.Init(Logger);

    var config = new PluginConfig(Config);
    if (Chainloader.PluginInfos.ContainsKey(RiskOfOptionsCompat.PluginGUID)) {
      RiskOfOptionsCompat.Register(config);
    }

    _dropHandler = new SacrificeDropHandler(config, new PityTracker());
    _dropHandler.Hook();

    Log.Info("Awake done.");
  }

  public void OnDestroy() {
    _dropHandler?.Unhook();
  }
}
