// Stand-in for the Facebook SDK for Unity (Facebook.Unity): signs in one local stand-in account.
using System.Collections.Generic;

namespace Facebook.Unity
{
    public delegate void InitDelegate();

    public delegate void HideUnityDelegate(bool isUnityShown);

    public delegate void FacebookDelegate<T>(T result);

    public interface ILoginResult
    {
        string Error { get; }
    }

    // The account that signs in; the host may set it before the game logs in.
    public static class StandInAccount
    {
        public static string UserId = "1000001";
        public static string UserName = "Robo Player";
    }

    public class AccessToken
    {
        public static AccessToken CurrentAccessToken { get; private set; }

        public string TokenString { get; private set; }

        internal static void SignIn()
        {
            CurrentAccessToken = new AccessToken
            {
                TokenString = "fbtoken:" + StandInAccount.UserId + ":" + StandInAccount.UserName
            };
        }
    }

    public static class FB
    {
        class LoginResult : ILoginResult
        {
            public string Error { get; }
        }

        public static bool IsInitialized { get; private set; }

        public static bool IsLoggedIn
        {
            get { return AccessToken.CurrentAccessToken != null; }
        }

        /// <summary>
        /// Never calls onHideUnity, which the SDK calls when its views cover the game.
        /// </summary>
        public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity)
        {
            IsInitialized = true;
            onInitComplete();
        }

        /// <summary>
        /// Signs in with no dialog and no error, unlike the SDK, whose login the user can cancel.
        /// </summary>
        public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            AccessToken.SignIn();
            UnityEngine.Debug.Log("[Facebook] signed in as " + StandInAccount.UserName + " (" + string.Join(", ", permissions) + ")");
            callback(new LoginResult());
        }
    }
}
