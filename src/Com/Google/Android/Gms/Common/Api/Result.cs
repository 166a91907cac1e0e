/*
 * Declares a result type whose single method returns a Status object.
 */
namespace Com.Google.Android.Gms.Common.Api
{
	 public interface Result
	{
		 Com.Google.Android.Gms.Common.Api.Status getStatus();
	}
}
