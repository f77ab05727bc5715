// Stand-in for the social networks' sign-in services (Facebook, Instagram, Flickr), which are not
// rebuilt: nobody can sign in, so no social-network album is ever downloaded.
namespace SocialNetworks
{
    public static class SocialNetworkClient
    {
        /// <summary>
        /// Always false: there is no sign-in service to answer.
        /// </summary>
        public static bool SignIn(string socialNetwork)
        {
            return false;
        }
    }
}
