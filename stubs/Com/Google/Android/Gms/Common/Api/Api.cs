// Stand-in for the Google Play services API types (Com.Google.Android.Gms.Common.Api) that the SDK interfaces name.
namespace Com.Google.Android.Gms.Common.Api
{
	public class Status { }

	public class PendingResult<R> { }

	public class GoogleApiClient { }
}
