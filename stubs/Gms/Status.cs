// Plain stand-in for the one Google Play services type the scripts name; nothing calls one.
namespace Com.Google.Android.Gms.Common.Api
{
    public class Status
    {
    }
}
