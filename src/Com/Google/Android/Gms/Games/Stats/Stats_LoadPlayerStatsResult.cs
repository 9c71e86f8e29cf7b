/*
 * Extends Result with access to the loaded PlayerStats object.
 */
using Com.Google.Android.Gms.Common.Api;

namespace Com.Google.Android.Gms.Games.Stats {
  public interface Stats_LoadPlayerStatsResult : Result {
    PlayerStats getPlayerStats ();
  }
}
