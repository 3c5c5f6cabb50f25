/*
 * Drives the account flow for one panel. Saved credentials and player data are loaded from
 * PlayerPrefs in Awake and written back on disable or destroy. A caller picks a mode with
 * SetOpenType. That either logs in silently with stored credentials or shows one of four child
 * windows, and each window is handed callbacks into this class. Control then runs as a chain of
 * queued HTTP requests, where each success callback starts the next step: register, login,
 * character creation if the account has no players, player login, and finally loading the Menu
 * scene. playerAccount carries the mobile and password between these steps, so it is filled before
 * each request.
 */
using FScrollPage;
using LitJson;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using static NetWorkControl;

public class AccountInfoUse : MonoBehaviour {
    public GameObject AccountWindown;
    public GameObject RegisterWindown;
    public GameObject LoginWindown;
    public GameObject GenderWindown;

    /// <summary>
    /// Holds the mobile and password that every later login request copies; it is the record
    /// persisted under saveAccountKey.
    /// </summary>
    private HttpCreatRequest playerAccount;
    /// <summary>
    /// Last logged-in player, persisted under saveInfoKey and read by the account window.
    /// </summary>
    private PlayerInfo playerInfo;

    /// <summary>
    /// Kept in fields because the register success callback only receives the server message, not
    /// the values that were submitted.
    /// </summary>
    private string registerPhoneNum;
    private string registerPassword;

    /// <summary>
    /// -1 means no mode is chosen; Click resets it to -1.
    /// </summary>
    private int openType = -1;


    string saveInfoKey = "playerInfo";
    string saveAccountKey = "player";

    void Awake()
    {
        // After this both records are always non-null, either deserialized or freshly constructed,
        // which SetOpenType relies on when it reads playerAccount.mobile.
        GetLocalFile();
    }
    /// <summary>
    /// 打开账号信息面板 0登陆，1切换账户
    /// </summary>
    public void SetOpenType(int type)
    {
        openType = type;
        if (openType == 0)
        {

            // A missing saved account record, or a saved one without a mobile, shows the login
            // window; otherwise the panel keeps its current scale and logs in silently.
            if (!PlayerPrefs.HasKey(saveAccountKey)|| string.IsNullOrEmpty(playerAccount.mobile))
            {
                transform.localScale = Vector3.one;
                OpenLoginWindon();
            }
            else
            {
                // The silent login reuses the stored credentials and lands in LoginSuccess, the
                // same as a manual login.
                HttpLoginRequest request = new HttpLoginRequest()
                {
                    gameid = GAME_ID,
                    mobile = playerAccount.mobile,
                    password = playerAccount.password
                };
                NetWorkControl.AddHttpRequest(request, HttpType.login, LoginSuccess);
            }
        }
        else if(openType == 1)
        {
            // Mode 1 shows the account summary only when a mobile is known; it does not check the
            // PlayerPrefs key, because playerAccount was already loaded in Awake.
            if (string.IsNullOrEmpty(playerAccount.mobile))
            {
                OpenLoginWindon();
            }
            else
            {
                OpenAccountWindown();
            }
        }
    }

    private void GetLocalFile()
    {
        if (PlayerPrefs.HasKey(saveAccountKey))
        {
            string saveStr = PlayerPrefs.GetString(saveAccountKey);
            // LitJson fills a new HttpCreatRequest from the saved JSON; the same type is reused
            // for the character-creation request.
            playerAccount = JsonMapper.ToObject<HttpCreatRequest>(saveStr);
        }
        else
        {
            playerAccount = new HttpCreatRequest();
        }


        if (PlayerPrefs.HasKey(saveInfoKey))
        {
            string saveStr = PlayerPrefs.GetString(saveInfoKey);
            playerInfo = JsonMapper.ToObject<PlayerInfo>(saveStr);
        }
        else
        {
            playerInfo = new PlayerInfo();
        }
    }

    /// <summary>
    /// Writes both records every time, so whatever playerAccount holds at that moment is what the
    /// next Awake reads back, including credentials from a login that has not succeeded.
    /// </summary>
    private void SaveInfo()
    {
        string saveStr = JsonMapper.ToJson(playerAccount);
        PlayerPrefs.SetString(saveAccountKey, saveStr);

        saveStr = JsonMapper.ToJson(playerInfo);
        PlayerPrefs.SetString(saveInfoKey, saveStr);

    }

    private void OnDisable()
    {
        // Saving here and in OnDestroy keeps PlayerPrefs current when the panel is hidden or the
        // scene unloads.
        SaveInfo();
    }

    private void OnDestroy()
    {
        SaveInfo();
        openType = 0;
    }

    #region   注册

    private void OpenRegisterWindow()
    {
        // The panel is shown by scaling its root to one and hidden by Click scaling it to zero;
        // the child windows are switched with SetActive.
        transform.localScale = Vector3.one;
        RegisterWindown.SetActive(true);
        RegisterUse ru = RegisterWindown.GetComponent<RegisterUse>();
        // Callbacks are reassigned each time the window opens, so the register window always calls
        // back into this instance.
        ru.SetCall(RegisterAccount, SendVerificationCode, CloseRegisterWindow);
    }
    /// <summary>
    /// 注册
    /// </summary>
    private void RegisterAccount(string phoneNum,string password,string verificationCode)
    {
        registerPhoneNum = phoneNum;
        registerPassword = password;

        // int.Parse throws FormatException on an empty or non-numeric code, in which case no
        // request is queued.
        HttpRegisterRequest register = new HttpRegisterRequest()
        {
            gameid = GAME_ID,
            platform = NetWorkControl.PLATFORM,
            channel = 0,
            mobile = phoneNum,
            code = int.Parse(verificationCode),
            password = password
        };

        NetWorkControl.AddHttpRequest(register, HttpType.register, RegisterSuccess);
    }

    private void RegisterSuccess(string message)
    {
        // After registering, the new credentials become the stored account and an ordinary login
        // follows, so a new account goes through LoginSuccess and, having no players, reaches
        // character creation.
        playerAccount.mobile = registerPhoneNum;
        playerAccount.password = registerPassword;

        HttpLoginRequest request = new HttpLoginRequest()
        {
            gameid = GAME_ID,
            mobile = playerAccount.mobile,
            password = playerAccount.password
        };
        NetWorkControl.AddHttpRequest(request, HttpType.login, LoginSuccess);

    }

    private void LoginPlayerSuccess(string message)
    {
        HttpPlayerRecive recive = JsonMapper.ToObject<HttpPlayerRecive>(message);

        // Only the first player in the reply is kept; it is shared through NetWorkControl.Instance
        // and saved before the Menu scene loads, so the saved copy is current if the scene change
        // destroys this object.
        playerInfo = recive.infos[0];

        NetWorkControl.Instance.playerInfo = playerInfo;

        SaveInfo();
        GameSceneManager.Instance.LoadScene("Menu", true);
    }
    /// <summary>
    /// 发送注册验证码
    /// </summary>
    private void SendVerificationCode(string phoneNum)
    {
        // The mobile is stored as soon as a code is requested, before registration succeeds, so
        // any save from this point on persists it.
        playerAccount.mobile = phoneNum;

        NetWorkControl.AddHttpRequest(new HttpCodeRequest()
        {
            gameid = GAME_ID,
            mobile = phoneNum
        }, HttpType.code, (code) => {
            // The code reply is handed to the register window's component, which is looked up
            // again when the reply arrives.
            RegisterUse ru = RegisterWindown.GetComponent<RegisterUse>();
            ru.ReceiveVerificationCode(code);
        });
    }
    /// <summary>
    /// 返回注册
    /// </summary>
    private void CloseRegisterWindow()
    {
        RegisterWindown.SetActive(false);
        OpenLoginWindon();
    }

    #endregion

    #region 选择角色

    /// <summary>
    /// 打开性别，性别选择窗口
    /// </summary>
    public void OpenGenderWindown()
    {
        transform.localScale = Vector3.one;
        GenderWindown.SetActive(true);
        GenderSelectUse gs = GenderWindown.GetComponent<GenderSelectUse>();
        gs.SetCall(PlayGame, CloseGenderWindown);
    }
    
    private void PlayGame(string name,int gender,int year)
    {
        // Gender goes into both player and sexual, and AccountUse later picks the portrait from
        // player; year is the value GenderSelectUse reads as age.
        HttpCreatRequest request = new HttpCreatRequest()
        {
            token = NetWorkControl.TOKEN,
            mobile = playerAccount.mobile,
            password = playerAccount.password,
            name = name,
            player = gender,
            platform = 0,
            year=year,
            sexual= gender
        };
        NetWorkControl.AddHttpRequest(request, HttpType.creatplayer, CreatePlayerSuccess);
    }

    private void CreatePlayerSuccess(string message)
    {
        // The id of the reply's first player is used to log that new character in, ending in
        // LoginPlayerSuccess just as an existing account does.
        HttpPlayerRecive recive = JsonMapper.ToObject<HttpPlayerRecive>(message);

        HttpLoginPlayerRequest request = new HttpLoginPlayerRequest()
        {
            token = NetWorkControl.TOKEN,
            platform = NetWorkControl.PLATFORM,
            mobile = playerAccount.mobile,
            password = playerAccount.password,
            playerid = recive.infos[0].id,
        };
        NetWorkControl.AddHttpRequest(request, HttpType.loginplayer, LoginPlayerSuccess);
    }

    private void CloseGenderWindown()
    {
        GenderWindown.SetActive(false);
        // Backing out of character creation returns to the login window, not to registration.
        OpenLoginWindon();
    }

    #endregion

    #region 账户登陆与切换

    /// <summary>
    /// 打开登陆窗口
    /// </summary>
    private void OpenLoginWindon()
    {
        transform.localScale = Vector3.one;
        LoginWindown.SetActive(true);
        LoginUse loginUse = LoginWindown.GetComponent<LoginUse>();

        loginUse.SetCall(Login, ChangetoRegisterWindon);
    }
    /// <summary>
    /// 由于没有账户信息 转换到注册窗口
    /// </summary>
    private void ChangetoRegisterWindon()
    {
        LoginWindown.SetActive(false);
        OpenRegisterWindow();
    }

    /// <summary>
    /// 登陆
    /// </summary>
    private void Login(string phoneNum, string password,int loginType)
    {

        HttpLoginRequest request = new HttpLoginRequest()
        {
            gameid = GAME_ID,
            mobile = phoneNum,
            password = password
        };
        // Login type 1 ignores the typed values and sends fixed visitor credentials instead; any
        // other value sends the input as given.
        if (loginType == 1)
        {
            request.mobile = "Visitor";
            request.password = "<VISITOR_PASSWORD>";
        }

        // Stored before the reply so that LoginSuccess and the player login can reuse them; they
        // are kept even if the login fails.
        playerAccount.mobile = request.mobile;
        playerAccount.password = request.password;

        NetWorkControl.AddHttpRequest(request, HttpType.login, LoginSuccess);
    }

    private void LoginSuccess(string message)
    {
        HttpPlayerRecive recive = JsonMapper.ToObject<HttpPlayerRecive>(message);
        NetWorkControl.Instance.playerAccount = playerAccount;

        //账户信息 角色数量为0 打开人物创建窗口
        //开始游戏
        if (string.IsNullOrEmpty(message) || recive.infos.Length == 0)
        {
            LoginWindown.SetActive(false);
            OpenGenderWindown();
        }
        else
        {
            HttpLoginPlayerRequest request = new HttpLoginPlayerRequest()
            {
                token = NetWorkControl.TOKEN,
                mobile = playerAccount.mobile,
                password = playerAccount.password,
                platform = NetWorkControl.PLATFORM,
                playerid = recive.infos[0].id,
            };
            NetWorkControl.AddHttpRequest(request, HttpType.loginplayer, LoginPlayerSuccess);
        }
    }
    #endregion

    #region 账户切换


    private void OpenAccountWindown()
    {
        transform.localScale = Vector3.one;
        AccountWindown.SetActive(true);
        AccountUse au = AccountWindown.GetComponent<AccountUse>();
        // playerInfo.year is passed in the age slot; AccountUse subtracts it from the current year
        // to show an age.
        au.SetInfo(playerInfo.player, playerInfo.year, 
            playerInfo.name, playerAccount.mobile, ChangeAccount);
    }

    private void CloseAccountWindown()
    {
        AccountWindown.SetActive(false);
    }

    /// <summary>
    /// 更改账户
    /// </summary>
    private void ChangeAccount()
    {
        CloseAccountWindown();
        OpenLoginWindon();
    }

    #endregion

    public void Click()
    {
        // Resets the mode, hides the whole panel by scale and deactivates every child window, so
        // the next SetOpenType starts from a clean state.
        openType = -1;
        transform.localScale = Vector3.zero;
        AccountWindown.SetActive(false);
        RegisterWindown.SetActive(false);
        LoginWindown.SetActive(false);
        GenderWindown.SetActive(false);
    }
}
