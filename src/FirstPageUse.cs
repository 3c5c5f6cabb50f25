/*
 * Drives the title screen. On wake it makes sure a shared stageData object exists; when the object
 * is absent, it creates it from a resource and attaches the network, guide and scene managers. It
 * then wires the two corner buttons. Start picks the background and logo for the current age,
 * plays the logo drop-in animation and asks the network component to check the version. When that
 * check calls back, an update prompt opens. The main click either opens the account window or
 * loads the menu scene, stopping the logo animation first.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class FirstPageUse : MonoBehaviour {

    public GameObject Title;
    public GameObject Setup;
    public GameObject Pattern;
    GameObject Account;
    /// <summary>
    /// Only set when this Awake creates stageData; if the object already existed, it stays null and
    /// Start skips the version check.
    /// </summary>
    NetWorkControl netWorkControl;
    Coroutine titleRoutine;
    float clickTime;

    int targetFrameRate = 100;
    //动画移动坐标
    Vector3 startv3 = new Vector3(0, 910, 0);
    Vector3 endv3 = new Vector3(0, 536, 0);
    Vector3 centerv3 = new Vector3(0, 595, 0);

    bool _network = true;

    private void Awake()
    {
        // Looks up the shared object by name, so the rename to "stageData" below is what lets
        // later loads of this screen find the existing instance instead of creating another.
        GameObject stageData = GameObject.Find("stageData");
        if (stageData == null)
        {
            stageData = Instantiate(Resources.Load("stageData")) as GameObject;
            //初始窗口位置为地图页面
            stageData.GetComponent<StageDataManager>().MapPostion = new Vector3(0, 6432f, 0);
            if (_network)
                netWorkControl = stageData.AddComponent<NetWorkControl>();
            //添加移动平台横竖屏控制显示
            stageData.AddComponent<HideAndroidButtons>();
            //添加新手引导脚本控制
            stageData.AddComponent<GuideManager>();
            stageData.AddComponent<GameSceneManager>();
            stageData.name = "stageData";
        }
        Application.targetFrameRate = targetFrameRate;
        Setup.GetComponent<Button>().onClick.AddListener(ClickSetup);
        Pattern.GetComponent<Button>().onClick.AddListener(ClickPattern);
        Setup.SetActive(_network);
    }

    void Start()
    {
        ChangeBg();
        titleRoutine = StartCoroutine(TitleAnimation());
        if (_network && netWorkControl != null)
            netWorkControl.CheckVersion(OpenUpdateVersion);
    }
    /// <summary>
    /// 点击退出程序
    /// </summary>
    public void NoClick()
    {
        Application.Quit();
    }
    /// <summary>
    /// 点击跳转到商店下载
    /// </summary>
    public void YesClick()
    {
        Application.OpenURL("http://download.example/1001/jiejiumiluren.apk");
    }
    /// <summary>
    /// 联网检查版本更新
    /// </summary>
    /// <param name="str"></param>
    private void OpenUpdateVersion(string str)
    {
        GameObject VersionWarning = Instantiate(Resources.Load("CheckVersion")
            , transform.parent) as GameObject;
        // Moving the prompt to the last sibling draws it above the rest of the parent's UI.
        VersionWarning.transform.SetAsLastSibling();
        Transform noBTN = VersionWarning.transform.GetChild(0).Find("Button_no");
        Transform yesBTN = VersionWarning.transform.GetChild(0).Find("Button_yes");
        noBTN.GetComponent<Button>().onClick.AddListener(NoClick);
        yesBTN.GetComponent<Button>().onClick.AddListener(YesClick);
    }

    void ChangeBg()
    {
        Image Bg = GetComponent<Image>();
        // The sprite paths end in StageDataManager.Instance.Age, so Resources must hold a
        // background and a logo for each age value used.
        Bg.sprite = Resources.Load<Sprite>("title/Home BG_" + StageDataManager.Instance.Age);
        Image titleImg = Title.GetComponent<Image>();
        titleImg.sprite = Resources.Load<Sprite>("title/logo_" + StageDataManager.Instance.Age);
    }

    private void ClickSetup()
    {
        AudioManager.Instance.Play(DefineModel.AudioType.确定);
        OpenAccountWindown(1);
    }

    /// <summary>
    /// Creates the account window under this screen's parent on first use and keeps the reference.
    /// A new window starts at zero scale, while a reused one is set back to full scale. The open
    /// type is passed on every time: 0 from the main click, 1 from the settings button.
    /// </summary>
    void OpenAccountWindown(int openType)
    {
        if (!Account)
        {
            Account = GameObject.Instantiate(Resources.Load("AccountInfo"), transform.parent) as GameObject;
            Account.name = "AccountInfo";
            Account.transform.localScale = Vector3.zero;
        }
        else Account.transform.localScale = Vector3.one;
        Account.GetComponent<AccountInfoUse>().SetOpenType(openType);
    }

    public void Click()
    {
        AudioManager.Instance.Play(DefineModel.AudioType.确定);
        if (_network)
        {
            Setup.GetComponent<Button>().interactable = false;
            //停止播放字幕动画
            StopCoroutine(titleRoutine);
            OpenAccountWindown(0);
        }
        else GameSceneManager.Instance.LoadScene("Menu", true);
    }
    /// <summary>
    /// 进入游戏前检测是否解锁高级标准
    /// </summary>
    private void ClickPattern()
    {
        // Two taps less than one second apart toggle MapReleasePattern. clickTime is updated on
        // every tap, so a third quick tap toggles it back.
        float d = Time.time - clickTime;
        if (d < 1)
        {
            StageDataManager.Instance.MapReleasePattern = !StageDataManager.Instance.MapReleasePattern;
        }
        clickTime = Time.time;
    }

    /// <summary>
    /// Moves the logo in three legs of equal steps: down from startv3 to endv3, up past it to
    /// centerv3, then back to endv3, giving a small bounce. Here y falls 374/30 ≈ 12.47 per step,
    /// rises 59/10 = 5.9 per step, then falls 59/9 ≈ 6.56 per step. The last wait sets it exactly
    /// to endv3, removing any rounding left by the steps.
    /// </summary>
    IEnumerator TitleAnimation()
    {
        float x = 0; float y = 0;
        float dx = 0; float dy = 0;
        for (int i = 1; i <= 30; i++)
        {
            yield return new WaitForSeconds(0.016666668f);//60fps
            x = startv3.x;
            y = startv3.y;
            dx = (endv3.x - startv3.x) / 30;
            dy = (endv3.y - startv3.y) / 30;
            Title.transform.localPosition = new Vector3(x + dx * i, y + dy * i, 0);
        }
        for (int i = 1; i <= 10; i++)
        {
            yield return new WaitForSeconds(0.01f);
            x = endv3.x;
            y = endv3.y;
            dx = (centerv3.x - endv3.x) / 10;
            dy = (centerv3.y - endv3.y) / 10;
            Title.transform.localPosition = new Vector3(x + dx * i, y + dy * i, 0);
        }
        for (int i = 1; i <= 9; i++)
        {
            yield return new WaitForSeconds(0.010000001f);
            x = centerv3.x;
            y = centerv3.y;
            dx = (endv3.x - centerv3.x) / 9;
            dy = (endv3.y - centerv3.y) / 9;
            Title.transform.localPosition = new Vector3(x + dx * i, y + dy * i, 0);
        }
        yield return new WaitForSeconds(0.01f);
        Title.transform.localPosition = endv3;
    }
}
