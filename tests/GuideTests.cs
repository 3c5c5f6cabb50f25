// Tutorial guides (job U1): a guide stage's guide plays once, input waits for it, then play goes on.
// The guide stages and their kinds: host/GuidePrefabs.cs. Screen points: see tests/StageTests.cs.
using System;
using System.IO;
using System.Linq;
using Host;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class GuideTests
    {
        /// <summary>
        /// Logs in as a visitor and creates the role Amy, then waits 4 seconds so the menu is ready
        /// before stage buttons are clicked.
        /// </summary>
        const string Login = "click Setup\nclick VisitorLoginButton\nwait 0.5\ntype NameInput Amy\nclick PlayGameButton\nwait 4";
        /// <summary>
        /// Each drag is a closed path of screen points over Panel that ends where it starts, traced
        /// the same way a player would draw the shape.
        /// </summary>
        const string ABC = "drag Panel 460,320 760,320 610,579.8 460,320", DEF = "drag Panel 960,320 1260,320 960,620 960,320";
        const string BEFC = "drag Panel 760,390 1260,390 1260,690 760,690 760,390", ABCD2 = "drag Panel 510,340 910,340 1010,690 610,690 510,340";
        static GameObject F(string name) => Play.Find(name);
        static int Icons => F("Panel/Graph").GetComponentsInChildren<GraphIcon>().Length;
        static GuideUse Guide => F("UsualCanvas").GetComponentInChildren<GuideUse>();

        [Fact]
        public void U1_EachGuidePlaysOnItsStageInputWaitsThenTryItAndPlayGoesOn()
        {
            using Play play = new Play();
            play.Do("click Pattern\nclick Pattern\n" + Login);             // stage-unlock mode: every stage button opens
            foreach (var (button, kind, trace) in new[] {
                ("Chapter1/Stage1", typeof(MoveGuideUse), ABC), ("Chapter1/Stage6", typeof(ClickEdgeGuideUse), BEFC),
                ("Chapter1/Stage11", typeof(ClickAngleGuideUse), BEFC), ("Chapter1/Stage12", typeof(ClickAngleEdgeGuideUse), ABC),
                ("Chapter2/Stage1", typeof(DragGuideUse), ABCD2), ("Chapter2/Stage6", typeof(ScaleGuideUse), ABCD2) })
            {
                // Opening each listed stage for the first time must start the guide type paired
                // with it.
                play.Do("click " + button + "\nwait 0.5");
                Assert.IsType(kind, Guide);
                int icons = Icons;
                play.Do(trace);
                Assert.Equal(icons, Icons);                                   // the player's trace waits
                // Polls in 0.1-second steps until the end tip appears, and fails after 200 steps,
                // about 20 seconds, naming the stage button.
                for (int i = 0; F("guideEndTip(Clone)") == null; i++, play.Do("wait 0.1"))
                {
                    Assert.True(i < 200, button);
                    Assert.All(F("Panel/Line").GetComponentsInChildren<GraphBlock>(), b => Assert.Equal(Vector3.zero, b.transform.localScale));   // the guide's shape shows no fill
                }
                Assert.Equal("试试看！", F("guideEndTip(Clone)").GetComponent<Text>().text);
                Assert.Null(F("stop"));
                // When the guide ends, its stop button and its GuideUse component are both gone.
                Assert.Null(Guide);
                Assert.All(F("Panel").GetComponentsInChildren<LineButtonUse>().Select(b => b.GetComponent<Image>()).Concat(
                    F("Panel").GetComponentsInChildren<AngleUse>().Select(a => a.GetComponent<Image>())), i => Assert.NotEqual(0, i.color.a));   // edges and angles keep their stage colours
                // After the wait the same trace must add exactly one icon, and the panel must be
                // back at normal scale, which matters after the zooming guide.
                play.Do("wait 2");
                icons = Icons;
                play.Do(trace);
                Assert.Equal(icons + 1, Icons);
                Assert.Equal(Vector3.one, F("Panel").transform.localScale);
                play.Do("click Return\nwait 0.2");
            }
            for (int c = 1; c <= 2; c++)                                        // each stage again: no guide now
                for (int s = 1; s <= 15; s++)
                {
                    play.Do($"click Chapter{c}/Stage{s}\nwait 0.5");
                    // Stage ids pad chapter and stage to two digits; for example, Chapter2/Stage6
                    // must load stage_02_06 in the Stage scene.
                    Assert.Equal(($"stage_{c:00}_{s:00}", "Stage"), (StageDataManager.Instance.SceneStage, SceneManager.GetActiveScene().name));
                    Assert.Null(F("stop"));
                    play.Do("click Return\nwait 0.2");
                }
            Assert.DoesNotContain("Exception", play.Log);
        }

        [Fact]
        public void Stop_EndsAGuideAtOnce()
        {
            using Play play = new Play();
            play.Do("click Pattern\nclick Pattern\n" + Login + "\nclick Chapter1/Stage1\nwait 2.5\nclick stop\nwait 0.1");   // mid-trace
            Assert.Null(Guide);
            Assert.Null(F("stop"));
            play.Do(ABC);
            // Once the guide is stopped, the player's trace counts at once and adds the only icon.
            Assert.Equal(1, Icons);
            play.Do("wait 1");
            // A stopped guide never shows its end tip.
            Assert.Null(F("guideEndTip(Clone)"));
            play.Do("click Return\nwait 0.2\nclick Chapter1/Stage12\nwait 5\nclick stop\nwait 0.1");   // its triangle DEF made
            // A shape the guide made before it was stopped does not remain as an icon.
            Assert.Equal(0, Icons);
            play.Do(DEF);
            Assert.Equal(1, Icons);
            play.Do("click Return\nwait 0.2\nclick Chapter2/Stage6\nwait 0.1\nclick stop\nwait 0.1");   // before the zoom
            Assert.Equal(Vector3.one, F("Panel").transform.localScale);
            Assert.DoesNotContain("Exception", play.Log);
        }

        [Fact]
        public void SecondVisit_EvenAfterARestart_PlaysNoGuide()
        {
            using Play play = new Play();
            // NextStage opens the first stage, whose guide is stopped. Opening the stage again
            // must show no stop button, so the guide counts as played once it has started.
            play.Do(Login + "\nclick NextStage\nwait 0.5\nclick stop\nclick Return\nwait 0.2\nclick NextStage\nwait 0.5");
            Assert.Null(F("stop"));
            play.Do(ABC);
            Assert.Equal(1, Icons);
            play.Session.Close();
            Session again = new Session(TextWriter.Null);                    // the same saved data (GAME_PREFS)
            again.Start();
            foreach (string line in "click StartPage\nwait 4\nclick NextStage\nwait 0.5".Split('\n')) Assert.True(again.Execute(line), line);
            // After the restart NextStage still opens stage_01_01, and the saved data keeps the
            // guide from playing again.
            Assert.Equal("stage_01_01", StageDataManager.Instance.SceneStage);
            Assert.Null(F("stop"));
            Assert.Null(Guide);
        }
    }
}
