// Stand-in for the Facebook SDK's Facebook.Unity.AccessToken: no sign-in here, CurrentAccessToken stays null unless a test sets it.
namespace Facebook.Unity
{
    public class AccessToken
    {
        public static AccessToken CurrentAccessToken { get; set; }
        public string TokenString { get; }
        public AccessToken(string tokenString) { TokenString = tokenString; }
    }
}
