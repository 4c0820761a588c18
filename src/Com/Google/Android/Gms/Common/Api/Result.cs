/*
 * Any API result type that reports its outcome as a Status.
 */
using Com.Google.Android.Gms.Common.Api;

namespace Com.Google.Android.Gms.Common.Api
{
	public interface Result
	{
		
		global::Com.Google.Android.Gms.Common.Api.Status getStatus();
	}
}
