/*
 * Callback interface whose one method receives a value constrained to implement Result.
 */
namespace Com.Google.Android.Gms.Common.Api
{
	 public interface ResultCallback<R> where R : Com.Google.Android.Gms.Common.Api.Result
	{
		 void onResult( R arg_Result_1);
	}
}
