/*
 * A callback that receives one finished result, whose type must implement Result.
 */
namespace Com.Google.Android.Gms.Common.Api
{
	public interface ResultCallback<R> where R : global::Com.Google.Android.Gms.Common.Api.Result
	{
		void onResult(R arg_Result_1);
	}
}
