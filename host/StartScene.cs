// The "Start" scene and the prefabs it loads by name: stageData, CheckVersion and Tips.
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// Registers the first scene and its three prefabs; each prefab builder returns a new
    /// parentless object.
    /// </summary>
    static class StartScene
    {
        public static void Register()
        {
            Engine.SceneBuilders["Start"] = BuildStart;
            // stageData carries nothing but its StageDataManager.
            Engine.PrefabBuilders["stageData"] = () => new GameObject("stageData").Add<StageDataManager>().gameObject;
            Engine.PrefabBuilders["CheckVersion"] = CheckVersion;
            Engine.PrefabBuilders["Tips"] = () =>
            {
                GameObject tips = Build.UI("Tips", null, 0, 0, 800, 120);
                tips.Add<TipsUse>();
                // Tips keeps its message in a child named Text, which starts empty.
                Build.Text("Text", tips.transform, "");
                return tips;
            };
        }

        static void BuildStart()
        {
            // The camera is tagged MainCamera.
            Build.Camera("Main Camera", "MainCamera");
            GameObject audio = new GameObject("AudioManager");
            // The object is tagged "Instance". Each clip is loaded from Resources by path, and
            // Resources.Load gives null for a path it cannot find.
            audio.tag = "Instance";
            AudioManager sounds = audio.Add<AudioManager>();
            sounds.ChangeStage = Resources.Load<AudioClip>("Audio/retourCarte");
            sounds.GraphUpdate = Resources.Load<AudioClip>("Audio/win-win-double-short-chimes");
            sounds.LineClick = Resources.Load<AudioClip>("Audio/Tack");

            Transform canvas = Build.Canvas("Canvas").transform;
            GameObject page = Build.UI("StartPage", canvas, 0, 0, Screen.width, Screen.height);
            Build.Image(page);
            FirstPageUse first = page.Add<FirstPageUse>();
            // The whole page is one button that calls FirstPageUse.Click; Setup and Pattern, built
            // after it, lie over it.
            page.Add<Button>().onClick.AddPersistentListener(first, "Click");
            first.Title = Build.UI("Title", page.transform, 0, 910, 800, 300);
            Build.Image(first.Title);
            first.Setup = Build.Labelled("Setup", page.transform, "Setup", -800, -450).gameObject;
            first.Pattern = Build.Labelled("Pattern", page.transform, "Pattern", 800, -450).gameObject;
        }

        static GameObject CheckVersion()
        {
            GameObject prompt = Build.UI("CheckVersion", null, 0, 0, Screen.width, Screen.height);
            Build.Image(prompt);
            GameObject box = Build.UI("Box", prompt.transform, 0, 0, 800, 500);
            Build.Image(box);
            Build.Text("Message", box.transform, "A new version is out. Download it?", 0, 100);
            // Neither button gets a listener here.
            Build.Labelled("Button_no", box.transform, "No", -200, -150);
            Build.Labelled("Button_yes", box.transform, "Yes", 200, -150);
            return prompt;
        }
    }
}
