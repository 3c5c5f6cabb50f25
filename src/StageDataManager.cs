/*
 * Keeps per-session stage data across scenes: the age group read from a bundled text asset, the
 * mission table loaded from that age's CSV in streaming assets, and chapter and stage progress
 * stored in PlayerPrefs. Awake starts the CSV load as a coroutine but reads progress at once, so
 * GetMission finds nothing until the file has been read.
 */
using LitJson;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
public class StageDataManager : MonoBehaviour
{
    #region Singleton
    public static StageDataManager Instance
    {
        get;
        private set;
    }
    #endregion
    private int _age;//拓补图年龄
    public string SceneStage; //拓补图阶段Key    
    private Dictionary<string, string> MissionDic = new Dictionary<string, string>();
    public Vector3 MapPostion = new Vector3(0, 6482, 0);
    private bool _pattern = true;//地图解锁方式,true为按章节解锁，false为按关卡解锁
    /// <summary>
    /// PlayerPrefs key under which progress is stored as "chapter_stage".
    /// </summary>
    private string progressKey = "progress19";

    //阅读播放的章节
    private int _playChapter = 1;
    //当前进度的章节
    private int _chapter = 1;
    //当前进度的关卡
    private int _stage = 1;

    public bool MapReleasePattern
    {
        get
        {
            return _pattern;
        }
        set
        {
            _pattern = value;
        }
    }
    public int Chapter
    {
        get
        {
            return _chapter;
        }
        set
        {
            _chapter = value;
        }
    }
    public int Stage
    {
        get
        {
            return _stage;
        }
        set
        {
            _stage = value;
        }
    }
    public int PlayChapter
    {
        get
        {
            return _playChapter;
        }
        set
        {
            _playChapter = value;
        }
    }
    public int Age
    {
        get { return _age; }
        private set { _age = value; }
    }
    public bool PassAll
    {
        get;
        set;
    }

    private void Awake()
    {
        DontDestroyOnLoad(gameObject);
        Instance = this;
        // The asset's text must parse to 5 or 12; anything else, including text that does not
        // parse, falls back to 5. The value also names the streaming-assets folder the missions
        // are read from.
        TextAsset ta = Resources.Load<TextAsset>("age");
        int.TryParse(ta.text, out _age);
        if (_age != 5 && _age != 12)
        {
            _age = 5;
        }
        StartCoroutine(LoadMission());
        GetGameProgress();
    }
    private void OnDestroy()
    {
        SaveGameProgress();
    }

    private IEnumerator LoadMission()
    {

        string filePath = Path.Combine(Application.streamingAssetsPath, _age + "/mission.csv");
        // WWW reads a local file only as a file:// URL; Android's streaming assets path is one already.
        if (!filePath.Contains("://")) filePath = "file://" + filePath;
        WWW www = new WWW(filePath);
        yield return www;
        if (string.IsNullOrEmpty(www.error))
        {
            ReadExcel(www.text);            
        }
        else
        {
            Debug.LogError(www.error);
        }

    }

    /// <summary>
    /// Skips the header row and stores each remaining line whole, keyed by the text before its
    /// first comma; a later line with the same key replaces an earlier one. Lines are split on '\n'
    /// only, so a trailing '\r' stays in the last column.
    /// </summary>
    private void ReadExcel(string content)
    {
        string[] lines = content.Split(new char[] { '\n' });
        for (int i = 1; i < lines.Length; i++)
        {
            string line = lines[i];
            if (string.IsNullOrEmpty(line))
            {
                continue;
            }
            int comma = line.IndexOf(",");
            if (comma < 0)
            {
                continue;
            }
            string key = line.Substring(0, comma);
            MissionDic[key] = line;
        }
    }

    /// <summary>
    /// Returns the full CSV line for a stage key; on a miss TryGetValue resets value to null, so
    /// callers get null, not an empty string.
    /// </summary>
    public string GetMission(string stage)
    {
        string value = string.Empty;
        MissionDic.TryGetValue(stage, out value);
        return value;
    }

    public void SaveGameProgress()
    {
        // Chapter 3, stage 7 is saved as "3_7"; this also runs from OnDestroy.
        PlayerPrefs.SetString(progressKey, _chapter + "_" + Stage);
    }

    /// <summary>
    /// Without a saved key, the defaults of chapter 1 and stage 1 stay. A saved value must hold two
    /// integers around '_', otherwise int.Parse or the index throws. The reading chapter is reset
    /// to the saved chapter.
    /// </summary>
    private void GetGameProgress()
    {
        if (PlayerPrefs.HasKey(progressKey))
        {
            string[] parts = PlayerPrefs.GetString(progressKey).Split(new char[] { '_' });
            _chapter = int.Parse(parts[0]);
            _stage = int.Parse(parts[1]);
            _playChapter = _chapter;
        }
    }
}
