// Stand-in for the update server that publishes new versions and their release notes. The server
// is not rebuilt: it never offers an update.
namespace UpdateServer
{
    public static class UpdateServerClient
    {
        /// <summary>
        /// The newer version on offer and its release notes page; none.
        /// </summary>
        public static bool TryGetUpdate(string currentVersion, out string newVersion, out string changeLogUrl)
        {
            newVersion = null;
            changeLogUrl = null;
            return false;
        }
    }
}
