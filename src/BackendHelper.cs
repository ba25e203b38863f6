/*
 * Keeps a single persistent object that links the game to GameSparks, Facebook, Google Mobile Ads
 * and a URL shortener, and exposes that work through static methods, shared static fields and
 * static events. Requests run asynchronously: callbacks store results in static fields such as
 * DownloadedData, LastAllLevelInfo, the LastGet fields or UserID, then raise a matching event, so
 * callers subscribe before calling. Coroutines start on the stored instance, so Awake must have
 * run before any download, upload or profile fetch. A level upload takes two upload-complete
 * messages: the first records the level ID and code and starts the screenshot upload, the second
 * logs the finished upload. Startup also loads ads, may show a rating prompt and reads level data
 * passed in through the Android intent.
 */
using System.Collections;
using System.Collections.Generic;
using System.Runtime;
using UnityEngine;
using UnityEngine.UI;

using System.Text.RegularExpressions;

using System;

using System.Net;
using System.Net.Security;
using System.IO;
using System.Text;
using System.Security.Cryptography.X509Certificates;

using GameSparks.Api.Requests;
using GameSparks.Api.Responses;

using GameSparks.Api;
using GameSparks.Api.Messages;

using GameSparks.Core;

using Facebook.Unity;

using GoogleMobileAds.Api;
using TheNextFlow.UnityPlugins;

/// <summary>
/// Unity adds a GameSparksUnity component along with this one, so the GameSparks connection lives
/// on the same object that Awake keeps across scene loads.
/// </summary>
[RequireComponent(typeof(GameSparksUnity))]
public class BackendHelper : MonoBehaviour
{
    //Ability to Turn off all Ads
    public static bool ShowAds = true;

    //Google API Key
    static string GoogleAPIKey = "YOUR_GOOGLE_API_KEY";

    //Addresses of the URL shortener and the Facebook Graph
    public static string ShortenerAddress = "https://www.googleapis.com/urlshortener/v1/url";
    public static string GraphAddress = "https://graph.facebook.com/";

    //App ID
    static string AppID = "com.garletor.loopables";

    //Persistent Variables
    public static string UserID;//FB ID
    public static string UserName;//FB Name
    public static Sprite UserPic;//FB Pic

    /// <summary>
    /// FetchDownloadedData fills this with the raw response bytes before it raises
    /// OnDownloadCompleted, and each later download overwrites it.
    /// </summary>
    public static byte[] DownloadedData;//Temp data while 

    public static bool UserFetched = false;//If Data has been fetched

    public static string LastUploadName;//Name of the level
    public static string LastUploadID;//ID of the level
    /// <summary>
    /// Six characters cut from the shortened link in GetUploadID, sent to the server as the level's
    /// code.
    /// </summary>
    public static string LastUploadURI;//Reproducable URI of the level
    /// <summary>
    /// Set in UploadData's callback and read when the second upload-complete message logs the
    /// upload, so a new upload started in between replaces it.
    /// </summary>
    public static string UploadName;//Name of the upload

    //Last Level to be Fetched using Level Code
    public static string LastGetID;
    public static string LastGetLname;
    public static string LastGetUname;

    //Updated with each fetch
    public static GSData LastUserLevelInfo;
    public static GSData LastAllLevelInfo;

    //Parse Strings
    public static string ParsedCode;
    public static string ParsedName;
    public static string ParsedSub;

    /// <summary>
    /// Callers must set this before an upload reaches the screenshot step, because
    /// StartScreenUpload encodes it to PNG.
    /// </summary>
    public static Texture2D LastScreenshot;//Last Screenshot

    /// <summary>
    /// Stays false until a remote settings update arrives, then takes the AllowConnect value, which
    /// is true when the key is missing.
    /// </summary>
    public static bool ConnectAllowed = false;

    public static BannerView BannerAd;
    public static InterstitialAd Interstitial;

    /// <summary>
    /// Tells GetUploadID which of the two upload-complete messages it is handling: false means the
    /// level file, true means the screenshot. Failure paths reset it to false so the next upload
    /// starts at the level step.
    /// </summary>
    private static bool UploadingScreenshot;

    /// <summary>
    /// Returns the first instance that Awake kept; the static methods also start their coroutines
    /// on it.
    /// </summary>
    public static BackendHelper Instance()
    {
        return instance;
    }

    private void Awake()
    {
        // Only the first instance becomes the shared one and survives scene loads, and later
        // copies destroy their own object. Destroy takes effect after the current frame, so the
        // rest of Awake still runs for a copy.
        if (instance == null)
        {
            instance = this;

            DontDestroyOnLoad(this.gameObject);

            //Check if GS is Available
            GS.GameSparksAvailable += (bool available) =>
            {
               IfAvailable = available;
            };
        }
        else
        {
            Destroy(this.gameObject);
        }

        LoadBannerAd();
        LoadInterstitialAd();

        // PlayerPrefs.GetInt returns 0 for a missing key, so the first launch reads 0 and stores
        // 1.
        int TimesOpened = PlayerPrefs.GetInt("TimesOpened");
        int reviewCount = PlayerPrefs.GetInt("Reviewed");

        PlayerPrefs.SetInt("TimesOpened", TimesOpened + 1);

        //Review Code
        if ((TimesOpened + 1) == 3 * (reviewCount + 1) && reviewCount >= 0)
        {
            MobileNativePopups.OpenAlertDialog("Rate Loopables", "If you enjoy using Loopables , would you mind taking a moment to rate it? It won't take more than a minute. Thanks for your support!", "Rate", "Remind me later", "No, thanks",
                () => {

                    Application.OpenURL("market://details?id=" + AppID);
                    reviewCount = -1;
                    PlayerPrefs.SetInt("Reviewed", reviewCount);

                }, () => {

                    reviewCount++;
                    PlayerPrefs.SetInt("Reviewed", reviewCount);

                }, () => {

                    reviewCount = -1;
                    PlayerPrefs.SetInt("Reviewed", reviewCount);

                });
        }

        //Setup Callback for remote config changes
        RemoteSettings.Updated += HandleRemoteUpdate;
    }

    public void HandleRemoteUpdate()
    {
        ConnectAllowed = RemoteSettings.GetBool("AllowConnect", true);
    }

    private void OnDestroy()
    {
        RemoteSettings.Updated -= HandleRemoteUpdate;
    }

    public static void LoadBannerAd()
    {
        if (ShowAds)
        {
            string bannerID = "YOUR_BANNER_AD_UNIT_ID";
            AdRequest request = new AdRequest.Builder().Build();
            // The old banner is destroyed before the field is replaced, so repeated calls leave
            // one banner view.
            if (BannerAd != null)
                BannerAd.Destroy();
            BannerAd = new BannerView(bannerID, AdSize.SmartBanner, AdPosition.Bottom);

            BannerAd.LoadAd(request);
        }
    }

    public static void LoadInterstitialAd()
    {
        if (ShowAds)
        {
            string adunitID = "YOUR_INTERSTITIAL_AD_UNIT_ID";
            Interstitial = new InterstitialAd(adunitID);
            AdRequest request = new AdRequest.Builder().Build();
            Interstitial.LoadAd(request);
        }
    }

    /// <summary>
    /// Also the target of the delayed Invoke in GameSparksFBConnect, which finds this method by its
    /// name, so renaming it silently stops that retry.
    /// </summary>
    void BeginInitializingFacebook()
    {
        FB.Init(InitConnectionFB, null);
    }

    /// <summary>
    /// Raises OnSuccessfulDataParsed again for a level code read at startup, so a scene loaded
    /// later can pick it up. It does nothing when no code was parsed.
    /// </summary>
    public static void OnSceneLoad()
    {
        if (!string.IsNullOrEmpty(ParsedCode))
        {
            OnSuccessfulDataParsed();
        }
    }

    void Start()
    {
        BeginInitializingFacebook();

        // Every UploadCompleteMessage goes to GetUploadID, which runs the level-then-screenshot
        // sequence.
        UploadCompleteMessage.Listener += GetUploadID; //Registers for the upload captured message to get the ID

        // Reads the intent that launched the Android activity. When it carries an lcode extra, the
        // lcode, lname and uploadedby strings fill ParsedCode, ParsedName and ParsedSub before
        // OnSuccessfulDataParsed is raised.
        AndroidJavaClass UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivity = UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
        AndroidJavaObject intent = currentActivity.Call<AndroidJavaObject>("getIntent");

        bool hasExtraCode = intent.Call<bool>("hasExtra", "lcode");

        //If any extra code exists in the intent
        if (hasExtraCode)
        {
            AndroidJavaObject bundle = intent.Call<AndroidJavaObject>("getExtras");

            ParsedCode = bundle.Call<string>("getString", "lcode");
            ParsedName = bundle.Call<string>("getString", "lname");
            ParsedSub = bundle.Call<string>("getString", "uploadedby");

            OnSuccessfulDataParsed();
        }
    }

    void InitConnectionFB()
    {
        if (FB.IsLoggedIn)
        {
            // Already logged in from a previous session
            // Attempt reconnect now
            GSFacebookLogin(AfterFBLogin);
        }
    }

    #region Server-Client Connection API
    //To Delete an existing upload
    public static void DeleteLevel(string Level_ID, string Screen_ID)
    {
        // Sends the level and screenshot upload IDs to the deletedata event and ignores the reply.
        new GameSparks.Api.Requests.LogEventRequest()
            .SetEventKey("deletedata")
            .SetEventAttribute("id", Level_ID)
            .SetEventAttribute("sid", Screen_ID)
            .Send((response) => { });
    }

    /// <summary>
    /// The result arrives later: a clean reply stores ScriptData in LastAllLevelInfo and raises
    /// OnAllLevelsFetched, and an error raises OnAllLevelsFailed.
    /// </summary>
    public static GSData GetAllLevels()
    {
        GSData ResultLevels = null;

        new GameSparks.Api.Requests.LogEventRequest()
            .SetEventAttribute("id", "*")
            .SetEventKey("fetchdata")
            .Send((response) =>
            {
                if (!response.HasErrors)
                {
                    LastAllLevelInfo = response.ScriptData;

                    OnAllLevelsFetched();
                }
                else
                {
                    OnAllLevelsFailed();
                }
            });

        return ResultLevels;
    }
    /// <summary>
    /// Turns an upload ID into its download URL, then loads the image on the shared instance. An
    /// error reply leaves the Image unchanged.
    /// </summary>
    public static void SetImgFromGS(string ID, Image Src)
    {
        new GameSparks.Api.Requests.GetUploadedRequest()
            .SetUploadId(ID)
            .Send((response) =>
            {
                if (!response.HasErrors)
                {
                    instance.StartCoroutine(SetImg(response.Url, Src));
                }
            });
    }

    static IEnumerator SetImg(string URL, Image src)
    {
        WWW www = new WWW(URL);
        yield return www;
        Texture2D downloadedImage = new Texture2D(200, 200);
        www.LoadImageIntoTexture(downloadedImage);

        // LoadImageIntoTexture resizes the 200x200 texture to the downloaded image, so the rect
        // reads width and height after loading and covers the whole picture, with the pivot at its
        // center.
        src.sprite = Sprite.Create(downloadedImage, new Rect(0.0f, 0.0f, downloadedImage.width, downloadedImage.height), new Vector2(0.5f, 0.5f));
    }

    /// <summary>
    /// Works like GetAllLevels but sends no attributes: the reply goes to LastUserLevelInfo and
    /// OnUserLevelsFetched, or an error raises OnUserLevelsFailed.
    /// </summary>
    public static GSData GetUserLevels()
    {
        GSData ResultLevels = null;

        new GameSparks.Api.Requests.LogEventRequest()
            .SetEventKey("fetchuserlevels")
            .Send((response) =>
            {
                if (!response.HasErrors)
                {
                    LastUserLevelInfo = response.ScriptData;

                    OnUserLevelsFetched();
                }
                else
                {
                    OnUserLevelsFailed();
                }
            });

        return ResultLevels;
    }

    public static void GetLevelFromShort(string ShortID)
    {
        new GameSparks.Api.Requests.LogEventRequest()
            .SetEventKey("fetchLevelShort")
            .SetEventAttribute("code", ShortID)
            .Send((response) => {
                if (!response.HasErrors)
                {
                    GSData scriptData = response.ScriptData;
                    List<GSData> upload_Collection = scriptData.GetGSDataList("upload_Collection");

                    // Each entry overwrites all three LastGet fields, so with several matches the
                    // last one wins. An empty list leaves the previous values in place while
                    // OnLevelIDFetched is still raised.
                    foreach (GSData upload in upload_Collection)
                    {
                        LastGetID = upload.GetString("LvlID");
                        LastGetLname = upload.GetString("LvlName");
                        LastGetUname = upload.GetString("Name");
                    }

                    OnLevelIDFetched();
                }
                else
                {
                    OnLevelIDFailed();
                }
            });
    }

    public static void LikeALevel(string ID)
    {
        new GameSparks.Api.Requests.LogEventRequest()
            .SetEventKey("likelvl")
            .SetEventAttribute("id", ID)
            .Send((response) => { });
    }

    public static void AttemptedALevel(string ID, bool IfWon = false)
    {
        // The server event receives the result as an integer, 1 for a win and 0 otherwise.
        int IfWonInt = IfWon ? 1 : 0;

        new GameSparks.Api.Requests.LogEventRequest()
            .SetEventKey("completedlvl")
            .SetEventAttribute("id", ID)
            .SetEventAttribute("won", IfWonInt)
            .Send((response) => { });
    }

    /// <summary>
    /// Takes two steps: the upload ID is turned into a URL, then FetchDownloadedData downloads it.
    /// A failure at either step raises OnDownloadFailed.
    /// </summary>
    public static void DownloadDataFromGameSparks(string ID)
    {
        new GameSparks.Api.Requests.GetUploadedRequest()
            .SetUploadId(ID)
            .Send((response) =>
            {
                if (!response.HasErrors)
                {
                    instance.StartCoroutine(FetchDownloadedData(response.Url));
                }
                else
                {
                    OnDownloadFailed();
                }
            });
    }

    public static void DownloadDataFromURL(string URL)
    {
        instance.StartCoroutine(FetchDownloadedData(URL));
    }

    /// <summary>
    /// Starts a level upload: it requests a durable upload URL, keeps the name in UploadName and
    /// lets StartUploading post the bytes. Success is not reported here; it continues in
    /// GetUploadID when the server's upload-complete message arrives.
    /// </summary>
    public static void UploadData(string Name, byte[] Data)
    {
        new GameSparks.Api.Requests.GetUploadUrlRequest()
                .SetDurable(true)
                .Send((response) =>
                {
                    if (!response.HasErrors) //If no errors are found
                    {
                        UploadName = Name;
                        instance.StartCoroutine(StartUploading(response.Url, Name, Data));
                    }
                    else //If Errors found
                    {
                        OnUploadFailed();
                    }
                });
    }

    /// <summary>
    /// The ID only names the posted file, as Screen_ plus the ID. The stored screenshot's own ID
    /// comes back in the next upload-complete message.
    /// </summary>
    public static void UploadScreenshot(string ID)
    {
        new GameSparks.Api.Requests.GetUploadUrlRequest()
            .SetDurable(true)
            .Send((response) =>
            {
                if (!response.HasErrors)
                {
                    instance.StartCoroutine(StartScreenUpload(response.Url, ID));
                }
                else
                {
                    // A failed request for the screenshot URL fails the level upload.
                    UploadingScreenshot = false;
                    OnUploadFailed();
                }
            });
    }

    static IEnumerator StartScreenUpload(string URL, string ID)
    {
        yield return new WaitForEndOfFrame();

        byte[] bytes = LastScreenshot.EncodeToPNG();

        WWWForm form = new WWWForm();
        form.AddBinaryData("file", bytes, "Screen_" + ID, "image/png");

        WWW w = new WWW(URL, form);
        yield return w;
        if (w.error != null)
        {
            UploadingScreenshot = false;
            OnUploadFailed();
        }
    }

    static IEnumerator StartUploading(string URL, string Name, byte[] Data)
    {
        WWWForm Form = new WWWForm();
       
        Form.AddBinaryData("file", Data, Name, "application/octet-stream");

        WWW w = new WWW(URL, Form);
        yield return w;
        // Only errors are reported here, because a successful post is followed by the server's
        // upload-complete message.
        if (w.error != null)
        {
            OnUploadFailed();
        }
    }

    static IEnumerator FetchDownloadedData(string URL)
    {
        WWW www = new WWW(URL);
        yield return www;

        if (www.error == null)
        {
            DownloadedData = www.bytes;

            OnDownloadCompleted();
        }
        else
        {
            OnDownloadFailed();
        }
    }

    static IEnumerator FetchProfilePic(string ID)
    {
        Texture2D Tex = new Texture2D(200, 200, TextureFormat.DXT1, false);
        WWW www = new WWW(GraphAddress + ID + "/picture?type=small");

        yield return www;

        if (www.error == null)
        {
            www.LoadImageIntoTexture(Tex);

            UserPic = Sprite.Create(Tex, new Rect(0.0f, 0.0f, Tex.width, Tex.height), Vector3.one * 0.5f);

            // OnInformationFetched is raised before UserFetched becomes true, so a handler that
            // reads UserFetched still sees false.
            OnInformationFetched();
            UserFetched = true;
           
        }
        else
        {
            OnInformationFetchFailed();
        }
    }

    //To Mark the ID, we use the Upload Complete Callback
    static void GetUploadID(UploadCompleteMessage msg)
    {
        // First message of an upload, for the level file. The ID is saved and a short link is made
        // for it. The screenshot upload then starts with the flag set, so the next message takes
        // the else branch.
        if (!UploadingScreenshot)
        {
            LastUploadID = msg.BaseData.GetString("uploadId");
            // ShortenURL skips the first 15 characters of the short link and keeps the next 6 as
            // the level code. A failed or too short result fails the upload.
            string ShortURL = ShortenURL("http://levels.example/level/#code=" + LastUploadID);
            if (ShortURL == null || ShortURL.Length < 21)
            {
                OnUploadFailed();
                return;
            }
            LastUploadURI = ShortURL.Substring(15, 6);

            UploadingScreenshot = true;

            UploadScreenshot("bac95288e82c4b2a965fa25d36bfcf54");
        } else
        {
            // Second message, for the screenshot. Its uploadId becomes the thumb attribute and is
            // logged together with the level's name, ID and code. Only a clean reply raises
            // OnUploadCompleted.
            UploadingScreenshot = false;

            // The time attribute is built as hour:minute-dayOfYear:year with no zero padding, so
            // 9:05 on day 32 gives 9:5-32: followed by the year.
            System.DateTime nowTime = System.DateTime.Now;

            new GameSparks.Api.Requests.LogEventRequest()
                .SetEventKey("datauploaded")
                .SetEventAttribute("name", UploadName)
                .SetEventAttribute("thumb", msg.BaseData.GetString("uploadId"))
                .SetEventAttribute("id", LastUploadID)
                .SetEventAttribute("uri", LastUploadURI)
                .SetEventAttribute("time", nowTime.Hour + ":" + nowTime.Minute + "-" + nowTime.DayOfYear + ":" + nowTime.Year)
                .Send((response) =>
                {
                    if (!response.HasErrors)
                    {
                        OnUploadCompleted();
                    }
                    else
                    {
                        OnUploadFailed();
                    }
                });
        }
    }

    //To shorten any URL using Google API
    public static string ShortenURL(string url, bool ReturnShortenID = false)
    {
        // Blocks the calling thread until the shortener replies. It returns null when the key is
        // empty or any step throws; otherwise it returns the id value captured from the JSON
        // reply.
        if (string.IsNullOrEmpty(GoogleAPIKey))
        {
            Debug.LogError("Google API Key could not be empty");
            return null;
        }

        string JSON = "{\"longUrl\": \"" + url + "\"}";

        byte[] byteArray = Encoding.ASCII.GetBytes(JSON);
        
        string returnValue = url;

        //Create the Http Web Request to request from Short-URL API
        HttpWebRequest httpRequest = (HttpWebRequest)WebRequest.Create(ShortenerAddress + "?key=" + GoogleAPIKey);

        try
        {
            httpRequest.Method = "POST";
            httpRequest.ContentLength = byteArray.Length;
            httpRequest.ContentType = "application/json";
            httpRequest.Headers.Add("Cache-Control", "no-cache");

            //Force the cert validation 
            ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(SSLRemoteCertificateValidationCallback);

            using (Stream dataStream = httpRequest.GetRequestStream())
            {
                dataStream.Write(byteArray, 0, byteArray.Length);
            }

            HttpWebResponse httpResponse = (HttpWebResponse)httpRequest.GetResponse();
            string responseResult = new StreamReader(httpResponse.GetResponseStream()).ReadToEnd();
            httpResponse.Close();

            // If the reply has no id field, the match is empty and the result is an empty string.
            // With ReturnShortenID, the Substring(15) below then throws and the catch returns
            // null.
            returnValue = Regex.Match(responseResult, "\"id\": ?\"(?<id>.+)\"").Groups["id"].Value;

            if(ReturnShortenID) //Returns only the short id used by the google
            {
                returnValue = returnValue.Substring(15);
            }

            return returnValue;
        } catch(Exception e)
        {
            Debug.Log(e.Message);
            return null;
        }
    }

    //To Login to the Back-end varied depending on platform
    public static void ConnectWithFacebook()
    {
        //If Facebook has not been initialized, Initialize it
        if (!FB.IsInitialized)
        {
            FB.Init(FacebookLogin, null);
        }
        else //If already initialized
        {
            FacebookLogin();
        }
    }

    //To Login using Google
    public static void ConnectWithGoogle()
    {
        //Not Implementing this
    }

    public class FriendsList
    {
        public string DisplayName;
        public string ID;
        public bool IsOnline;

        public FriendsList(string DisName, string Id, bool Online)
        {
            DisplayName = DisName;
            ID = Id;
            IsOnline = Online;
        }
    }

    public static List<FriendsList> GetFBGameFriends()
    {
        if (IfFBLoggedIn())
        {
            List<FriendsList> FList = new List<FriendsList>();

            new ListGameFriendsRequest()
                .Send((response) =>
                {
                    var friends = response.Friends;
                    GSData baseData = response.ScriptData;
                });

            return FList;

        }

        return null;
    }

    #endregion

    #region GameSparks-FB Connect API
    /// <summary>
    /// Asks for profile, email and friends read permissions. It does nothing when a Facebook
    /// session already exists.
    /// </summary>
    static void FacebookLogin()
    {
        if (!FB.IsLoggedIn)
        {
            List<string> permissions = new List<string>() {"public_profile", "email", "user_friends" };
            FB.LogInWithReadPermissions(permissions, GameSparksFBConnect);
        }
    }

    static void GameSparksFBConnect(ILoginResult result)
    {
        if (FB.IsLoggedIn)
        {
            GSFacebookLogin(AfterFBLogin);
        }
        else
        {
            // Unless the error mentions Bad Request, the SDK is initialized again after 5 seconds
            // through Invoke by method name. The alert and OnLoginFailed follow in either case.
            if(!result.Error.Contains("Bad Request"))
                instance.Invoke("BeginInitializingFacebook", 5);
            MobileNativePopups.OpenAlertDialog("Msg!", result.Error, "Cancel", () => { });
            OnLoginFailed();
        }
    }

    public static bool IfFBLoggedIn()
    {
        if (FB.IsLoggedIn)
        {
            return true;
        }

        return false;
    }

    //Set by the availability handler that Awake adds
    static bool IfAvailable = false;

    /// <summary>
    /// Holds the last availability value reported to the handler registered in Awake, and is false
    /// until the first report.
    /// </summary>
    public static bool IfGSAvailable()
    {
        return IfAvailable;
    }

    public delegate void FacebookLoginCallback(AuthenticationResponse _resp);

    /// <summary>
    /// Trades the current Facebook access token for a GameSparks session. Success goes to the given
    /// callback; an error shows the raw JSON reply and raises OnLoginFailed.
    /// </summary>
    static void GSFacebookLogin(FacebookLoginCallback _fbLoginCallback)
    {
        new GameSparks.Api.Requests.FacebookConnectRequest()
            .SetAccessToken(AccessToken.CurrentAccessToken.TokenString)
            .Send((response) =>
            {
                if (!response.HasErrors)
                {
                    _fbLoginCallback(response);
                }
                else
                {
                    MobileNativePopups.OpenAlertDialog("Msg!", response.JSONString, "Cancel", () => { });
                    OnLoginFailed();
                }
            });
    }

    //To Handle Info from Facebook Connect which can included Requesting information
    static void AfterFBLogin(AuthenticationResponse _resp)
    {
        // UserID comes from the account's FB external ID and UserName from the authentication
        // reply. The profile picture fetch then raises OnInformationFetched or
        // OnInformationFetchFailed.
        new GameSparks.Api.Requests.AccountDetailsRequest()
            .Send((response) =>
            {
                UserID = response.ExternalIds.GetString("FB");
                
                UserName = _resp.DisplayName;
                instance.StartCoroutine(FetchProfilePic(UserID));
            });
    }
    #endregion

    #region SSL Override Function

    // Callback used to validate the certificate in an SSL conversation
    private static bool SSLRemoteCertificateValidationCallback(System.Object sender, X509Certificate certificate, X509Chain chain, System.Net.Security.SslPolicyErrors sslPolicyErrors)
    {
        // Accepts a clean handshake at once. SslPolicyErrors is a flag set, so a chain error
        // combined with a name mismatch or a missing certificate does not equal
        // RemoteCertificateChainErrors alone and is rejected. For chain errors, any status other
        // than NoError or RevocationStatusUnknown rejects: a chain of [RevocationStatusUnknown]
        // passes and [UntrustedRoot] fails.
        if (sslPolicyErrors == System.Net.Security.SslPolicyErrors.None)
        {
            return true;
        }

        if (sslPolicyErrors != System.Net.Security.SslPolicyErrors.RemoteCertificateChainErrors || chain == null)
        {
            return false;
        }

        for (int i = 0; i < chain.ChainStatus.Length; i++)
        {
            X509ChainStatusFlags status = chain.ChainStatus[i].Status;

            // only an unknown CRL status is tolerated
            if (status != X509ChainStatusFlags.NoError && status != X509ChainStatusFlags.RevocationStatusUnknown)
            {
                return false;
            }
        }

        return true;
    }
    #endregion

    #region Events and Emitters
    /// <summary>
    /// These events carry no data, so handlers read the matching static fields, such as
    /// DownloadedData, LastUserLevelInfo or the LastGet fields, once the event fires.
    /// </summary>
    public delegate void UploadCompleted();
    public static event UploadCompleted OnUploadCompleted;

    public delegate void UploadFailed();
    public static event UploadFailed OnUploadFailed;

    public delegate void DownloadCompleted();
    public static event DownloadCompleted OnDownloadCompleted;

    public delegate void DownloadFailed();
    public static event DownloadFailed OnDownloadFailed;

    public delegate void infoFetched();
    public static event infoFetched OnInformationFetched;

    public delegate void infoFetchFailed();
    public static event infoFetchFailed OnInformationFetchFailed;

    public delegate void ScreenUploadCompleted();
    public static event ScreenUploadCompleted OnScreenUploadCompleted;

    public delegate void ScreenUploadFailed();
    public static event ScreenUploadFailed OnScreenUploadFailed;

    public delegate void UserLevelsFetched();
    public static event UploadCompleted OnUserLevelsFailed;

    public delegate void UserLevelsFailed();
    public static event UploadCompleted OnUserLevelsFetched;

    public delegate void LoginError();
    public static event LoginError OnLoginFailed;

    public delegate void DataParsed();
    public static event DataParsed OnSuccessfulDataParsed;

    public delegate void LevelIDFetched();
    public static event LevelIDFetched OnLevelIDFetched;

    public delegate void LevelIDFailed();
    public static event LevelIDFailed OnLevelIDFailed;

    public delegate void AllLevelsFetched();
    public static event AllLevelsFetched OnAllLevelsFetched;

    public delegate void AllLevelsFailed();
    public static event AllLevelsFailed OnAllLevelsFailed;
    #endregion

    //Static Instance
    private static BackendHelper instance;
}
