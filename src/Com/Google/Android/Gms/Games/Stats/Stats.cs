/*
 * Declares loading player statistics through a client as a pending result.
 */
using Com.Google.Android.Gms.Common.Api;

namespace Com.Google.Android.Gms.Games.Stats {
  public interface Stats {
    PendingResult<Stats_LoadPlayerStatsResultObject> loadPlayerStats (GoogleApiClient mClient, bool mfase);
  }
}
