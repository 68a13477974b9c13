// Stand-in for the game's generated On.* hook assembly (a host part, not rebuilt): each hook is an
// event; every handler added wraps what was there before and is handed it as orig.
using System.Collections.Generic;

namespace On.RoR2 {
  public static class HealthComponent {
    public delegate void orig_TakeDamageProcess(global::RoR2.HealthComponent self, global::RoR2.DamageInfo damageInfo);

    public delegate void hook_TakeDamageProcess(orig_TakeDamageProcess orig, global::RoR2.HealthComponent self,
      global::RoR2.DamageInfo damageInfo);

    private static readonly List<hook_TakeDamageProcess> Hooks = new();

    public static event hook_TakeDamageProcess TakeDamageProcess {
      add => Hooks.Add(value);
      remove => Hooks.Remove(value);
    }

    /// <summary>The method with every handler around it, the last added outermost.</summary>
    internal static orig_TakeDamageProcess Wrap(orig_TakeDamageProcess method) {
      foreach (var hook in Hooks) {
        var inner = method;
        method = (self, damageInfo) => hook(inner, self, damageInfo);
      }
      return method;
    }
  }
}

namespace On.RoR2.Artifacts {
  public static class SacrificeArtifactManager {
    public delegate void orig_OnServerCharacterDeath(global::RoR2.DamageReport damageReport);

    public delegate void hook_OnServerCharacterDeath(orig_OnServerCharacterDeath orig,
      global::RoR2.DamageReport damageReport);

    private static readonly List<hook_OnServerCharacterDeath> Hooks = new();

    public static event hook_OnServerCharacterDeath OnServerCharacterDeath {
      add => Hooks.Add(value);
      remove => Hooks.Remove(value);
    }

    /// <summary>The method with every handler around it, the last added outermost.</summary>
    internal static orig_OnServerCharacterDeath Wrap(orig_OnServerCharacterDeath method) {
      foreach (var hook in Hooks) {
        var inner = method;
        method = damageReport => hook(inner, damageReport);
      }
      return method;
    }
  }
}
