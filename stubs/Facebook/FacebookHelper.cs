// Stand-in for the Facebook sign-in helper: login is not available and nobody is logged in. Not the real SDK; plain and small.
public static class FacebookHelper
{
    public static bool IsFacebookLoginAvailable()
    {
        return false;
    }

    public static bool IsLoggedIn()
    {
        return false;
    }
}
