// Stand-in for the licence server that checks activation keys. The server is not rebuilt and this
// stand-in refuses every key, so the check stays in force: nothing here activates the program.
namespace LicenseServer
{
    public static class LicenseServerClient
    {
        /// <summary>
        /// Always false: no key is accepted.
        /// </summary>
        public static bool Activate(string key)
        {
            return false;
        }
    }
}
