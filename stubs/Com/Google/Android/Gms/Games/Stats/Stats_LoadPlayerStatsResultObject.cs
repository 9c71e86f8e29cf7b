// Stand-in for the Google Play Games stats result type (Com.Google.Android.Gms.Games.Stats) that the SDK interfaces name.
namespace Com.Google.Android.Gms.Games.Stats
{
	public class Stats_LoadPlayerStatsResultObject { }
}
