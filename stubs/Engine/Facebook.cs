// Stand-in of the Facebook SDK (Facebook.Unity), a sign-in service that is not rebuilt: it
// initialises at once and every login succeeds, as the user who runs the game.
using System;
using System.Collections.Generic;

namespace Facebook.Unity
{
    public static class FB
    {
        public static bool IsInitialized { get; private set; }

        public static bool IsLoggedIn { get; private set; }

        public static void Init(Action onInitComplete)
        {
            IsInitialized = true;
            onInitComplete();
        }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions, Action onLoggedIn)
        {
            IsLoggedIn = true;
            AccessToken.CurrentAccessToken = new AccessToken { UserId = Environment.UserName };
            onLoggedIn();
        }

        internal static void Reset()
        {
            IsInitialized = IsLoggedIn = false;
            AccessToken.CurrentAccessToken = null;
        }
    }

    public class AccessToken
    {
        public static AccessToken CurrentAccessToken { get; internal set; }

        public string UserId { get; internal set; }
    }
}
