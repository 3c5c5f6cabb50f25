/*
 * Drives the menu map through the Play harness. Each test opens the Menu scene with
 * GameSceneManager, either through the loading screen or directly, then reads the positions,
 * scales, colours and material floats of named objects. Progress comes either from the saved
 * progress19 string before the session starts or from StageDataManager's Chapter and Stage fields.
 * The map shows that progress only when it is opened again after the change. Drags and taps are
 * typed commands, and most tests end by checking that the log holds no Exception.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class MapTests
    {
        static string Active => SceneManager.GetActiveScene().name;
        static StageDataManager Data => StageDataManager.Instance;
        /// <summary>
        /// MapRoot's local y marks which chapter the map shows: 6482 for chapter 1 and 6482 - 1620
        /// = 4862 for chapter 2, so neighbouring chapters sit 1620 apart.
        /// </summary>
        static float MapY => Play.Find("MapRoot").transform.localPosition.y;
        static Image Img(string name) => Play.Find(name).GetComponent<Image>();
        /// <summary>
        /// A stage marker counts as shown only while its x scale is above zero, so a marker scaled
        /// to zero reads as hidden even though its object is still found.
        /// </summary>
        static bool Shown(string name) => Play.Find(name).transform.localScale.x > 0;
        /// <summary>
        /// A blue channel under 0.3 is taken as the gold tint of a passed stage.
        /// </summary>
        static bool Gold(string name) => Img(name).color.b < 0.3f;
        /// <summary>
        /// The _Alpha float of line1's material: the tests expect 1 with chapter 1 in progress, 14
        /// once chapter 2 is open, and 1000 in unlock mode.
        /// </summary>
        static float LineAlpha => Img("line1").material.GetFloat("_Alpha");

        /// <summary>Opens the map through the loading screen, as a login does (loading=false: directly).</summary>
        static void Menu(Play play, bool loading = true)
        {
            // With loading true, the 3 s wait reaches the moment at which L1 finds MapRoot already
            // built; without the loading screen, 0.1 s is enough.
            GameSceneManager.Instance.LoadScene("Menu", loading);
            play.Do(loading ? "wait 3" : "wait 0.1");
        }

        [Fact]
        public void L1_LoadingScreenSlidesInPreloadsTheMenuAndLeaves()
        {
            using Play play = new Play();
            GameSceneManager.Instance.LoadScene("Menu", true);
            // The loading screen is its own scene, and it is already active 0.1 s after the
            // request, before the menu exists.
            play.Do("wait 0.1");
            Assert.Equal("Loading2", Active);
            Transform runner = Play.Find("Runner").transform;
            Vector3 rest = runner.localPosition;
            // At 1.5 s the runner has slid to x 843 (960 - 117) while MapRoot is still absent, so
            // the map is not built yet.
            play.Do("wait 1.4");
            Assert.Equal(960 - 117, runner.localPosition.x, 1);
            Assert.Null(Play.Find("MapRoot"));
            // By 3.0 s the map has been preloaded behind the loading screen, and the runner is
            // back at its starting x.
            play.Do("wait 1.5");
            Assert.NotNull(Play.Find("MapRoot"));
            Assert.Equal(rest.x, runner.localPosition.x, 1);
            // At 5.0 s the Loading object is gone and Menu has become the active scene.
            play.Do("wait 2");
            Assert.Null(Play.Find("Loading"));
            Assert.Equal("Menu", Active);
            // With GAME_SCREEN at 1440x1080 the load uses the scene named Loading instead of
            // Loading2; GetSceneByName returns that name only while such a scene is loaded. The
            // finally clears the process-wide variable so that other tests run on the default
            // screen.
            Environment.SetEnvironmentVariable("GAME_SCREEN", "1440x1080");
            try
            {
                Menu(play);
                Assert.Equal("Loading", SceneManager.GetSceneByName("Loading").name);
                play.Do("wait 2");
                Assert.Equal("Menu", Active);
            }
            finally { Environment.SetEnvironmentVariable("GAME_SCREEN", null); }
            Assert.DoesNotContain("Exception", play.Log);
        }

        [Fact]
        public void M1_MapShowsTheSavedProgress()
        {
            using Play play = new Play(start: false);
            // The progress string is chapter_stage: here, chapter 1 with stage 2 reached.
            PlayerPrefs.SetString("progress19", "1_2");
            play.Session.Start();
            Menu(play);
            Assert.Equal(6482, MapY, 2f);
            // The passed stage 1 is gold with its marker hidden, stage 2 is the reachable one
            // showing its number, and stage 3 is neither shown nor clickable.
            Assert.True(Gold("Chapter1/Stage1") && !Shown("Chapter1/Stage1"));
            Assert.True(!Gold("Chapter1/Stage2") && Shown("Chapter1/Stage2"));
            Assert.Equal("2", Play.Find("Chapter1/Stage2/Text").GetComponent<Text>().text);
            Assert.False(Shown("Chapter1/Stage3") || Play.Find("Chapter1/Stage3").GetComponent<Button>().interactable);
            // Only chapters not yet opened keep their fog; chapter 2's map stays dark (red below
            // 0.2) while chapter 1's is in full colour.
            Assert.Null(Play.Find("Chapter1/fog"));
            Assert.NotNull(Play.Find("Chapter2/fog"));
            Assert.False(Shown("Chapter2/Stage1"));
            Assert.True(Img("map2").color.r < 0.2f && Img("map1").color.r == 1);
            Assert.Equal(1, LineAlpha);
            Assert.DoesNotContain("Exception", play.Log);
        }

        [Fact]
        public void M1_UnlockRules_ChapterPassed_UnlockMode_AllPassed()
        {
            using Play play = new Play();
            // In the middle of chapter 1 (stage 2 reached): see M1_MapShowsTheSavedProgress.
            // Chapter 1 passed: chapter 2 opens once, its fog fading and its map and buttons coming up.
            Data.Chapter = 2;
            Data.Stage = 1;
            Menu(play);
            Assert.Equal(2, Data.PlayChapter);
            Assert.Equal(6482 - 1620, MapY, 2f);
            // Three seconds in, the opening is still under way, with map2 half dark and stage 1's
            // button half transparent; 3.2 s more lets it finish.
            Assert.True(Img("map2").color.r < 0.5f && Img("Chapter2/Stage1").color.a < 0.5f);
            play.Do("wait 3.2");
            Assert.Null(Play.Find("Chapter2/fog"));
            Assert.Equal(1, Img("map2").color.r, 2);
            Assert.Equal(1, Img("Chapter2/Stage1").color.a, 2);
            // Chapter 1's last reached stage now reads as passed, and chapter 2 shows only its
            // first stage.
            Assert.True(Gold("Chapter1/Stage2") && !Shown("Chapter1/Stage2") && !Shown("Chapter2/Stage2"));
            Assert.Equal(14, LineAlpha);
            // Unlock mode (Pattern tapped twice): every stage of every chapter is open, the line full.
            play.Do("click Return\nwait 0.1\nclick Pattern\nclick Pattern");
            Menu(play, false);
            Assert.True(Enumerable.Range(1, 15).All(m => Shown("Chapter2/Stage" + m) && Play.Find("Chapter2/Stage" + m).GetComponent<Button>().interactable));
            // Unlock mode opens the buttons without rewriting progress: chapter 1 is gold up to
            // its last stage, and chapter 2 stage 1 is not gold.
            Assert.True(Gold("Chapter1/Stage15") && !Gold("Chapter2/Stage1"));
            Assert.Equal(1000, LineAlpha);
            // All passed (no mission row for the progress): passed stages stay shown, Next stage is hidden.
            play.Do("click Return\nwait 0.1\nclick Pattern\nclick Pattern");
            Data.Chapter = 3;
            Menu(play, false);
            Assert.True(Gold("Chapter2/Stage15") && Shown("Chapter2/Stage15") && Shown("Chapter1/Stage1"));
            Assert.Null(Play.Find("NextStage"));
            Assert.DoesNotContain("Exception", play.Log);
        }

        [Fact]
        public void M2_DragMovesTheMapAndSnapsBack()
        {
            using Play play = new Play();
            Menu(play);
            // A drag from y 900 to y 300 lowers MapRoot's y by exactly 600, so the map follows the
            // finger one for one.
            play.Do("drag map 960,900 960,300");
            Assert.Equal(6482 - 600, MapY, 2f);
            // Once released, the map eases back within 1.1 s to the nearest chapter, which here is
            // still chapter 1.
            play.Do("wait 1.1");
            Assert.Equal(6482, MapY, 2f);
            Assert.DoesNotContain("Exception", play.Log);
        }

        [Fact]
        public void M2_SnapRules_Nearest_FlickForward_FlickBack_Bounds()
        {
            using Play play = new Play();
            Menu(play);
            play.Do("drag map 960,300 960,900");              // upper bound: chapter 1 at the bottom
            Assert.Equal(6482, MapY, 2f);
            play.Do("wait 1.1\ndrag map 960,1000 960,100\nwait 1.1");   // slow (0.9 s) past halfway: nearest is chapter 2
            // The drag covers 900 and leaves y at 5582, which is 720 from chapter 2 at 4862
            // against 900 from chapter 1, so chapter 2 wins.
            Assert.Equal(4862, MapY, 2f);
            play.Do("drag map 960,300 960,600\nwait 1.1");    // flick (0.3 s) up: previous chapter
            // A 300 drag from 4862 would stop at 5162, nearest to chapter 2, yet the quick gesture
            // moves to the previous chapter instead.
            Assert.Equal(6482, MapY, 2f);
            play.Do("drag map 960,600 960,300\nwait 1.1");    // flick down: next chapter
            // From 6482, a 300 drag the other way stops at 6182, nearest to chapter 1, but the
            // flick goes on to chapter 2.
            Assert.Equal(4862, MapY, 2f);
            play.Do("drag map 960,600 960,300\nwait 1.1");    // no chapter after the last
            Assert.Equal(4862, MapY, 2f);
            // Eight drags of 1060 each run back to back with no pause for the snap, which pushes
            // the map as far down as it can go before it is read.
            play.Do(string.Concat(Enumerable.Repeat("drag map 960,1070 960,10\n", 8)).Trim());
            Assert.Equal(-3027, MapY, 15f);                    // lower bound (less the first step back), then the last chapter
            play.Do("wait 1.1");
            Assert.Equal(4862, MapY, 2f);
            Assert.DoesNotContain("Exception", play.Log);
        }

        [Fact]
        public void M3_NextStageAndStageButtonsOpenTheirStage()
        {
            using Play play = new Play();
            Menu(play);
            // With only stage 1 reached, clicking stage 2's button picks nothing, so SceneStage
            // stays null.
            play.Do("click Chapter1/Stage2");                  // hidden and disabled
            Assert.Null(Data.SceneStage);
            // NextStage opens the reached stage, and the name it sets follows stage_chapter_stage
            // with two digits each.
            string said = play.Do("click NextStage\nwait 0.1");
            Assert.Equal("stage_01_01", Data.SceneStage);
            // Either the Stage scene became active or the log reports that it couldn't be loaded;
            // both show that the request was made.
            Assert.True(Active == "Stage" || said.Contains("'Stage' couldn't"));
            // Raising Stage to 2 and reopening the map makes stage 2's button live.
            Data.Stage = 2;
            Menu(play, false);
            said = play.Do("click Chapter1/Stage2\nwait 0.1");
            Assert.Equal("stage_01_02", Data.SceneStage);
            Assert.True(Active == "Stage" || said.Contains("'Stage' couldn't"));
        }

        [Fact]
        public void M4_ReturnGoesToTheStartPage()
        {
            using Play play = new Play();
            Menu(play);
            play.Do("click Return\nwait 0.1");
            Assert.Equal("Start", Active);
            Assert.NotNull(Play.Find("StartPage"));
            Assert.DoesNotContain("Exception", play.Log);
        }

        [Fact]
        public void M5_MapImageIsColouredByAVerticalGradient()
        {
            using Play play = new Play();
            Menu(play);
            // BuildMesh returns the image's vertices. The lowest row must carry light blue (0.75,
            // 0.9, 1) and the highest plain white, so the tint runs from bottom to top.
            var mesh = Img("map1").BuildMesh();
            float low = mesh.Min(v => v.position.y), high = mesh.Max(v => v.position.y);
            // Both sides are compared as Color32, so the float colour is rounded to bytes the same
            // way as the vertex colour.
            Assert.All(mesh.Where(v => v.position.y == low), v => Assert.Equal((Color32)new Color(0.75f, 0.9f, 1f), v.color));
            Assert.All(mesh.Where(v => v.position.y == high), v => Assert.Equal(new Color32(255, 255, 255, 255), v.color));
        }
    }
}
