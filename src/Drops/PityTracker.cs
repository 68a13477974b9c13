using RoR2;

namespace ExtendedSacrifice.Drops;

/// <summary>
/// Tracks droughts so a drop is guaranteed after enough kills without one.
/// Lives for a whole run, resets between runs.
/// </summary>
internal sealed class PityTracker {
  public int KillsWithoutDrop { get; private set; }

  public void Hook() {
    Run.onRunStartGlobal += OnRunStart;
  }

  public void Unhook() {
    Run.onRunStartGlobal -= OnRunStart;
  }

  /// <summary>
  /// With a threshold of 40, forty misses in a row make the 41st kill drop.
  /// </summary>
  public bool IsGuaranteed(int threshold) {
    return KillsWithoutDrop >= threshold;
  }

  public void RegisterMiss() {
    KillsWithoutDrop++;
  }

  public void RegisterDrop() {
    KillsWithoutDrop = 0;
  }

  /// <summary>
  /// Reset per run, because a streak must not carry into the next run.
  /// </summary>
  private void OnRunStart(Run run) {
    KillsWithoutDrop = 0;
  }
}
