/*
 * Queues JSON requests for a game account server and sends them one at a time from a coroutine
 * started in Awake, posting each to the URL chosen by its HttpType. Callers such as CheckVersion
 * and SendGameMeg fill a request class, and AddHttpRequest serializes it with LitJson into the
 * static HttpRequestList. Send takes the oldest entry, adds an MD5 header computed from the body
 * plus KEY, and waits for the reply. If the reply parses and passes
 * HTTPStatusCode.CheckStatusCode, Send calls the entry's callback. A successful login also stores
 * the returned token in the static TOKEN, which later progress reports carry, while PLATFORM is
 * set once in Awake and copied into requests that hold a platform.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine.Events;
using LitJson;
using System.Security.Cryptography;
public class NetWorkControl : MonoBehaviour
{
    /// <summary>
    /// Sent as gameid by CheckVersion; the other request classes with a gameid field get theirs
    /// from whoever fills them.
    /// </summary>
    public const int GAME_ID = 1003;
    public const string LOGIN_URL = "https://www.game-host.example/api/game/login";
    public const string LOGIN_PLAYER_URL = "https://www.game-host.example/api/geometry/check-role-five";
    public const string REGISITER_URL = "https://www.game-host.example/api/game/register";
    public const string CHECK_CODE_URL = "https://www.game-host.example/api/message/send-message";
    public const string CREAT_PLAYER_URL = "https://www.game-host.example/api/geometry/role-create-five";
    public const string VERSION_URL = "https://www.game-host.example/api/game/version-check";
    public const string GAME_PLAYMSG_URL = "https://www.game-host.example/api/geometry/finish-level-five";

    /// <summary>
    /// Chooses both the endpoint and the reply handling in Send; each value has one matching URL
    /// constant above.
    /// </summary>
    public enum HttpType
    {
        login = 0,
        loginplayer = 1,
        register = 2,
        code = 3,
        creatplayer = 4,
        version = 5,
        gameplaymsg = 6
    }
    /// <summary>
    /// One queued request. The body is already JSON text when it is stored, so changing the source
    /// object after queuing does not change what is sent.
    /// </summary>
    public struct HttpObject
    {
        public HttpType type;
        public string message;
        public UnityAction<string> callback;
    }

    /// <summary>
    /// SendGameMeg reads only id from this, as the playerid it reports.
    /// </summary>
    public struct PlayerInfo
    {
        public string name;
        public int year;
        public int sexual;
        public int player;
        public int id;
    }
    public class HttpLoginRequest
    {
        public int gameid;
        public string mobile;
        public string password;
    }
    public class HttpLoginPlayerRequest
    {
        public string token;
        public string mobile;
        public string password;
        public int platform;
        public int playerid;
    }
    public class HttpRegisterRequest
    {
        public int gameid;
        public int platform;
        public int channel;
        public string mobile;
        public int code;
        public string password;
    }
    public class HttpCodeRequest
    {
        public int gameid;
        public string mobile;
    }
    public class HttpCreatRequest
    {
        public string token;
        public string mobile;
        public string password;
        public int player;//形象
        public int platform;
        public int sexual;
        public int year;
        public string name;
    }

    /// <summary>
    /// Common reply shape parsed by every case in Send; of its fields, login reads token, version
    /// reads message, and the other cases read status_code and message.
    /// </summary>
    public class HttpUsualRecive
    {
        public string token;
        public int status_code;
        public string message;
    }

    public class HttpPlayerRecive
    {
        public PlayerInfo[] infos;
    }

    public class HttpVersionRequest
    {
        public int gameid;
        public string version;
    }
    /// <summary>
    /// The field initializers copy TOKEN and PLATFORM when the object is built; SendGameMeg assigns
    /// both again, so the values sent are the ones current at queuing time.
    /// </summary>
    public class HttpGameMegRequest
    {
        public string token = TOKEN;
        public int platform = PLATFORM;
        public string mobile;
        public string password;
        public int playerid;
        public int chapterid;
        public int levelid;
        public string starttime;
        public string finishtime;
        public string firsttime;
    }
    /// <summary>
    /// Static FIFO queue drained by Send; entries are always taken from index 0, so requests go out
    /// in the order they were added.
    /// </summary>
    public static List<HttpObject> HttpRequestList = new List<HttpObject>();

    /// <summary>
    /// Serializes obj with JsonMapper immediately and appends it; nothing is sent here, Send picks
    /// the entry up on a later fixed update. cb may be null, in which case the reply is only
    /// checked.
    /// </summary>
    public static void AddHttpRequest(object obj, HttpType type, UnityAction<string> cb)
    {
        HttpObject ho = new HttpObject();
        ho.type = type;
        ho.message = JsonMapper.ToJson(obj);
        ho.callback = cb;
        HttpRequestList.Add(ho);
    }
    #region Singleton
    public static NetWorkControl Instance
    {
        get;
        private set;
    }
    #endregion
    #region Framework
    /// <summary>
    /// Platform code sent with requests: 2 on Android, 3 on iPhone, 1 on anything else, assigned in
    /// Awake.
    /// </summary>
    public static int PLATFORM
    {
        get;
        set;
    }
    /// <summary>
    /// Session token, null until Send stores it from a successful login reply.
    /// </summary>
    public static string TOKEN
    {
        get;
        set;
    }

    public PlayerInfo playerInfo;

    /// <summary>
    /// When its mobile is "Visitor", SendGameMeg sends nothing; otherwise its mobile and password
    /// go into each progress report.
    /// </summary>
    public HttpCreatRequest playerAccount;

    /// <summary>
    /// Publishes Instance, keeps the object across scene loads, sets PLATFORM and starts the Send
    /// loop. The reachability checks afterwards only log or report NONE_NETWORK; they do not stop
    /// the queue, which checks the network again per request.
    /// </summary>
    private void Awake()
    {
        Instance = this;
        DontDestroyOnLoad(gameObject);
        switch (Application.platform)
        {
            case RuntimePlatform.Android:
                PLATFORM = 2;
                break;
            case RuntimePlatform.IPhonePlayer:
                PLATFORM = 3;
                break;
            default:
                PLATFORM = 1;
                break;
        }
        StartCoroutine(Send());
        if (Application.internetReachability == NetworkReachability.NotReachable)     //判断设备是否联网
        {
            Debug.Log("当前网络 : 无网络");
            HTTPStatusCode.CheckStatusCode(HTTPStatusCode.NONE_NETWORK);
        }
        else if (Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork)     //判断设备是否使用移动网络
        {
            Debug.Log("当前网络 : 2G/3G/4G");
        }
        else if (Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork)     //判断设备是本地网络(wifi)
        {
            Debug.Log("当前网络 : WIFI/宽带");
        }
    }

    /// <summary>
    /// Queues the running Application.version with GAME_ID; Send calls cb with an empty string when
    /// the reply's message is anything other than "1".
    /// </summary>
    public void CheckVersion(UnityAction<string> cb)
    {
        HttpVersionRequest hvr = new HttpVersionRequest();
        hvr.gameid = GAME_ID;
        hvr.version = Application.version;
        AddHttpRequest(hvr, HttpType.version, cb);
    }

    /// <summary>
    /// Queues a finished-level report with no callback, so only the reply's status is checked. The
    /// three times are passed through unchanged as strings.
    /// </summary>
    public void SendGameMeg(int chapter, int stage,string startTime,string firstTime, string finishTime)
    {
        if (playerAccount.mobile != "Visitor")
        {
            HttpGameMegRequest hgrq = new HttpGameMegRequest();
            hgrq.token = TOKEN;
            hgrq.mobile = playerAccount.mobile;
            hgrq.password = playerAccount.password;
            hgrq.playerid = playerInfo.id;
            hgrq.platform = PLATFORM;
            hgrq.chapterid = chapter;
            hgrq.levelid = stage;
            hgrq.starttime = startTime;
            hgrq.finishtime = finishTime;
            hgrq.firsttime = firstTime;
            AddHttpRequest(hgrq, HttpType.gameplaymsg, null);
        }

    }
    /// <summary>
    /// Whole seconds since the Unix epoch in UTC, as text; Convert.ToInt64 rounds to the nearest
    /// second, so 90.6 seconds gives "91".
    /// </summary>
    public string GetCurTime()
    {
        TimeSpan ts = DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, 0);
        return Convert.ToInt64(ts.TotalSeconds).ToString();
    }

    /// <summary>
    /// Runs for the life of the object, checking once per fixed update. waiting works as a lock: it
    /// is cleared while a request is in flight, so only one WWW is open at a time, and set again
    /// after the reply is handled, whatever the outcome.
    /// </summary>
    public IEnumerator Send()
    {
        while (true)
        {
            if (HttpRequestList.Count > 0 && waiting)
            {
                waiting = false;
                HttpObject ho = HttpRequestList[0];
                // The entry is removed before anything is sent, so a failed request is dropped,
                // not retried.
                HttpRequestList.RemoveAt(0);
                // With no network, the request is discarded after NONE_NETWORK is reported, and
                // the loop waits one fixed update before the next entry.
                if (Application.internetReachability == NetworkReachability.NotReachable)
                {
                    HTTPStatusCode.CheckStatusCode(HTTPStatusCode.NONE_NETWORK);
                    waiting = true;
                    yield return new WaitForFixedUpdate();
                    continue;
                }
                Dictionary<string, string> headers = new Dictionary<string, string>();
                // Signature header: MD5 of the exact JSON text with KEY appended; the posted bytes
                // below are built from the same string, so both must stay in step.
                headers.Add("MD5", Encrypt(ho.message));
              
                WWW www = null;
                switch (ho.type)
                {
                    case HttpType.register:
                        www = new WWW(REGISITER_URL, Encoding.UTF8.GetBytes(ho.message), headers);
                        // Yielding a WWW suspends the coroutine until the response or an error has
                        // arrived.
                        yield return www;
                        if (www.error == null)
                        {
                            HttpUsualRecive hur = ParseRecive(www.text);
                            // The callback runs only when the reply parses and CheckStatusCode
                            // returns true; for register it receives no reply data.
                            if (hur != null && HTTPStatusCode.CheckStatusCode(hur.status_code))
                            {
                                if (ho.callback != null)
                                {
                                    ho.callback(string.Empty);
                                }
                            }
                        }
                        else
                        {
                            Debug.LogError(www.error);
                        }
                        break;
                    case HttpType.login:
                        www = new WWW(LOGIN_URL, Encoding.UTF8.GetBytes(ho.message), headers);
                        yield return www;
                        if (www.error == null)
                        {

                            HttpUsualRecive hur = ParseRecive(www.text);
                            if (hur != null && HTTPStatusCode.CheckStatusCode(hur.status_code))
                            {
                                // The token is stored before the callback runs, so a callback can
                                // queue requests that need it.
                                TOKEN = hur.token;
                                if (ho.callback != null)
                                {
                                    ho.callback(hur.message);
                                }
                            }
                        }
                        else
                        {
                            Debug.LogError(www.error);
                        }
                        break;
                    case HttpType.loginplayer:
                        www = new WWW(LOGIN_PLAYER_URL, Encoding.UTF8.GetBytes(ho.message), headers);
                        yield return www;
                        if (www.error == null)
                        {
                            HttpUsualRecive hur = ParseRecive(www.text);
                            if (hur != null && HTTPStatusCode.CheckStatusCode(hur.status_code))
                            {
                                if (ho.callback != null)
                                {
                                    ho.callback(hur.message);
                                }
                            }
                        }
                        else
                        {
                            Debug.LogError(www.error);
                        }
                        break;
                    case HttpType.creatplayer:
                        www = new WWW(CREAT_PLAYER_URL, Encoding.UTF8.GetBytes(ho.message), headers);
                        yield return www;
                        if (www.error == null)
                        {
                            HttpUsualRecive hur = ParseRecive(www.text);
                            if (hur != null && HTTPStatusCode.CheckStatusCode(hur.status_code))
                            {
                                if (ho.callback != null)
                                {
                                    // Hands the callback the reply's message field, read from a
                                    // fresh parse of the same response text.
                                    ho.callback(JsonMapper.ToObject<HttpUsualRecive>(www.text).message);
                                }
                            }
                        }
                        else
                        {
                            Debug.LogError(www.error);
                        }
                        break;
                    case HttpType.code:
                        www = new WWW(CHECK_CODE_URL, Encoding.UTF8.GetBytes(ho.message), headers);
                        yield return www;
                        if (www.error == null)
                        {
                            HttpUsualRecive hur = ParseRecive(www.text);
                            // Verification-code requests have no callback; the reply's status is
                            // only passed to CheckStatusCode.
                            if (hur != null) HTTPStatusCode.CheckStatusCode(hur.status_code);
                        }
                        else
                        {
                            Debug.LogError(www.error);
                        }
                        break;
                    case HttpType.version:
                        www = new WWW(VERSION_URL, Encoding.UTF8.GetBytes(ho.message), headers);
                        yield return www;
                        if (www.error == null)
                        {
                            HttpUsualRecive hur = ParseRecive(www.text);
                            // Version replies are judged by message, not status_code: "1" skips
                            // the callback and any other message triggers it. Transport errors in
                            // this case are not logged.
                            if (hur != null && hur.message != "1")
                            {
                                if (ho.callback != null)
                                {
                                    ho.callback(string.Empty);
                                }
                            }                       
                        }                           
                        break;
                    case HttpType.gameplaymsg:
                        www = new WWW(GAME_PLAYMSG_URL, Encoding.UTF8.GetBytes(ho.message), headers);
                        yield return www;
                        if (www.error == null)
                        {
                            HttpUsualRecive hur = ParseRecive(www.text);
                            if (hur != null && HTTPStatusCode.CheckStatusCode(hur.status_code))
                            {
                                if (ho.callback != null)
                                {
                                    ho.callback(JsonMapper.ToObject<HttpUsualRecive>(www.text).message);
                                }
                            }
                        }
                        else
                        {
                            Debug.LogError(www.error);
                        }
                        break;
                }
                // Releases the WWW after every handled case; www stays null only for a type that
                // has no case.
                if (www != null) www.Dispose();
                waiting = true;
            }
            yield return new WaitForFixedUpdate();
        }
    }
    /// <summary>
    /// A reply body that is not JSON (such as an error page) is logged like a transport error and
    /// gives null, so the send loop goes on with the next request.
    /// </summary>
    private static HttpUsualRecive ParseRecive(string text)
    {
        try
        {
            return JsonMapper.ToObject<HttpUsualRecive>(text);
        }
        catch (JsonException e)
        {
            Debug.LogError(e.Message);
            return null;
        }
    }
    /// <summary>
    /// True while no request is in flight; read and written only by Send.
    /// </summary>
    private bool waiting = true;
    private string KEY = "YOUR_SIGNING_KEY";//登录秘钥
    /// <summary>
    /// Lower-case hex MD5 of str followed by KEY. Each byte becomes two hex digits through
    /// PadLeft(2), so 0x0a gives "0a", and 16 bytes give exactly 32 characters; the final
    /// PadLeft(32) therefore leaves the result unchanged.
    /// </summary>
    private string Encrypt(string str)
    {
        byte[] myBytes = Encoding.UTF8.GetBytes(str + KEY);
        MD5 md5 = MD5.Create();
        byte[] myByteArr = md5.ComputeHash(myBytes);
        string md5Pws = string.Empty;
        for (int i = 0; i < myByteArr.Length; i++)
        {
            md5Pws += Convert.ToString(myByteArr[i], 16).PadLeft(2, '0');
        }
        return (md5Pws.PadLeft(32, '0'));
    }
    #endregion
}
