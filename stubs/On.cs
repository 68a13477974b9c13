// Stand-in for the game's generated On.* hook assembly (a host part, not rebuilt): each hook is an
// event; every handler added wraps what was there before and is handed it as orig.
using System;
using System.Collections.Generic;

namespace On {
  internal static class HookChain {
    /// <summary>The method with every handler around it, the last added outermost.</summary>
    internal static TOrig Wrap<THook, TOrig>(List<THook> hooks, TOrig method, Func<THook, TOrig, TOrig> around) {
      foreach (var hook in hooks) {
        method = around(hook, method);
      }
      return method;
    }
  }
}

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

    internal static orig_TakeDamageProcess Wrap(orig_TakeDamageProcess method) =>
      HookChain.Wrap(Hooks, method, (hook, inner) => (self, damageInfo) => hook(inner, self, damageInfo));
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

    internal static orig_OnServerCharacterDeath Wrap(orig_OnServerCharacterDeath method) =>
      HookChain.Wrap(Hooks, method, (hook, inner) => damageReport => hook(inner, damageReport));
  }
}
