// Stand-in for the platform's Bis.SecureInfo library, which holds the deployment's secrets; a
// deployment uses the real library.
namespace Bis.SecureInfo
{
    public static class Declares
    {
        // Placeholder secret; replace with the deployment's value
        private const string PLACEHOLDER_DBUSER_PWHASH = "00000000000000000000000000000000";
        // Placeholder secret; replace with the deployment's value
        private const string PLACEHOLDER_DBUSER_VIKEY = "0000000000000000";

        public static string BIS_CRYPTO_DBUSER_PWHASH()
        {
            return PLACEHOLDER_DBUSER_PWHASH;
        }

        public static string BIS_CRYPTO_DBUSER_VIKEY()
        {
            return PLACEHOLDER_DBUSER_VIKEY;
        }
    }
}
