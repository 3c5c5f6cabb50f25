/*
 * Checks the start page. A fresh session shows its background and title and creates one stageData
 * object carrying its services. That same object is kept when the Start scene is loaded again, and
 * the title drops in with a bounce. A second test checks that the Pattern button toggles
 * MapReleasePattern only on two quick taps.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class StartTests
    {
        [Fact]
        public void S1_StartPageMakesStageDataOnceAndDropsTheTitle()
        {
            using Play play = new Play(start: false);
            play.Session.Start();
            GameObject title = Play.Find("Title");
            Assert.Equal("Home BG_5", Play.Find("StartPage").GetComponent<Image>().sprite.name);
            Assert.Equal("logo_5", title.GetComponent<Image>().sprite.name);
            Assert.Equal(536f, title.transform.localPosition.y, 2);

            GameObject stageData = Play.Find("stageData");
            Assert.NotNull(stageData.GetComponent<NetWorkControl>());
            Assert.NotNull(stageData.GetComponent<GuideManager>());
            Assert.NotNull(stageData.GetComponent<HideAndroidButtons>());
            Assert.NotNull(stageData.GetComponent<GameSceneManager>());

            // Coming back to the start page keeps the one stageData and its services.
            UnityEngine.SceneManagement.SceneManager.LoadScene("Start");
            play.Do("wait 0.4");
            // Reloading Start must not add a second stageData, and the first one is kept as the
            // same object.
            Assert.Single(Engine.Roots(), g => g.name == "stageData");
            Assert.Same(stageData, Play.Find("stageData"));
            var ys = new System.Collections.Generic.List<float>();
            // The title's y is sampled every 0.02 s for 0.8 s.
            for (int i = 0; i < 40; i++)
            {
                play.Do("wait 0.02");
                ys.Add(Play.Find("Title").transform.localPosition.y);
            }
            // The title stays above 536 until it first lands, then rises again to at most 595 and
            // ends at 536.
            int landed = ys.FindIndex(y => y < 536.01f);
            Assert.True(landed > 0 && ys.Take(landed).All(y => y > 536));
            Assert.Equal(595f, ys.Skip(landed).Max(), 1);
            Assert.Equal(536f, Play.Find("Title").transform.localPosition.y, 2);
        }

        [Fact]
        public void S3_TwoQuickTapsOnPatternToggleTheUnlockMode()
        {
            using Play play = new Play();
            // The unlock pattern is on at the start, and two quick taps turn it off. Two taps 1.2
            // s apart do nothing, while a tap right after the last of those counts as a quick pair
            // and turns it back on.
            Assert.True(StageDataManager.Instance.MapReleasePattern);
            play.Do("click Pattern\nclick Pattern");
            Assert.False(StageDataManager.Instance.MapReleasePattern);
            play.Do("wait 1.2\nclick Pattern\nwait 1.2\nclick Pattern");
            Assert.False(StageDataManager.Instance.MapReleasePattern);
            play.Do("click Pattern");
            Assert.True(StageDataManager.Instance.MapReleasePattern);
        }
    }
}
