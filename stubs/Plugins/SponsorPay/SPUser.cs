// Stands in for the SponsorPay plugin's SPUser: the base of the user-data stores, which hand the
// data to the native plugin (the project's AndroidSPUser and UnsupportedPlatformSPUser).
namespace SponsorPay
{
    public abstract class SPUser
    {
        protected abstract void NativePut(string json);

        protected abstract string GetJsonMessage(string key);
    }
}
