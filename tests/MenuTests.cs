/*
 * Drives start-up, home, world select, level select, pause, options, credits and saving as a
 * player would, by sending tap and wait commands to a `Play` session. The tests check
 * `play.State`, the text and transparency of UI nodes, and the stored prefs. `Node` and `Locked`,
 * which `MenuRuleTests` also uses, read nodes under GUIRoot by path. Some tests read the prefs
 * file written by one session and start a second session from it, to check what lasts across
 * starts.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The menus, start-up and save data, each driven as a player would through the start.
public class MenuTests
{
    // A UI node under GUIRoot by its path of names, shown or not, e.g. "optionsMenu/group/audioControlsText".
    internal static T Node<T>(string path) where T : Component
    {
        // `Transform.Find` follows the path below GUIRoot and, unlike `GameObject.Find`, also
        // reaches inactive children; GUIRoot itself must be active to be found.
        return GameObject.Find("GUIRoot").transform.Find(path).GetComponent<T>();
    }

    internal static bool Locked(string menu, int level)
    {
        // A level counts as locked only when its lock icon is fully opaque, compared exactly, so
        // an icon part way through a fade counts as unlocked.
        return Node<UITransformNode>(menu + "/group/level" + level + "/lockIcon").Transparency == 1f;
    }

    [Fact]
    public void StartUp_ShowsProgressThenHomeWithOldSaveMovedOptionsAppliedAndMusic()
    {
        // This save has no VERSION line, so it is remapped: its level 1 key must move to level 3.
        // Audio and screen controls both start off.
        using (Play play = new Play("W:0_L:1_Stars=2\nAudioEnabled=0\nScreenControls=0"))
        {
            List<float> progress = new List<float>();
            // Up to 60 steps of 0.01 s are sampled while the splash shows. At least one bar width
            // strictly between 0 and 1 shows the bar passed through a partial value.
            for (int i = 0; i < 60 && play.State == "Splash"; i++)
            {
                UITextureNode bar = Play.Find<UITextureNode>("progressBar");
                // The bar may not exist yet on early frames, hence the null check.
                if (bar != null) progress.Add(bar.RelativeSize.x);
                play.Do("wait 0.01");
            }
            Assert.Contains(progress, p => p > 0f && p < 1f);
            Assert.Equal("Home", play.State);
            Assert.Null(GameObject.Find("progressBar"));
            play.Do("wait 0.01");   // the main scene's first frame: GUIRoot shows

            // The black cover must start nearly opaque, be part-way faded at 0.25 s and be fully
            // clear by 0.75 s.
            UITransformNode black = Node<UITransformNode>("homeMenu/black");
            float first = black.Transparency;
            play.Do("wait 0.25");
            float middle = black.Transparency;
            play.Do("wait 0.5");
            Assert.True(first > 0.9f && middle < first && middle > 0f, first + " then " + middle);
            Assert.Equal(0f, black.Transparency);

            Assert.Equal(2, PlayerPrefs.GetInt("W:0_L:3_Stars"));
            Assert.False(PlayerPrefs.HasKey("W:0_L:1_Stars"));
            Assert.Equal(0f, AudioListener.volume);
            Assert.Equal("Disabled", Node<UITextNode>("optionsMenu/group/audioControlsText").Text);
            Assert.Equal("Hidden", Node<UITextNode>("optionsMenu/group/screenControlsText").Text);
            Assert.Contains("sound: musicTrack0 ", play.Do("look"));
        }
    }

    [Fact]
    public void Home_LogosOpenPagesWithAnalyticsOptionsAndPlay()
    {
        using (Play play = new Play())
        {
            play.Do("wait 1");
            // Both logo taps go in one `Do`. Splitting the output on newlines must find exactly
            // two analytics URL lines beside the two page opens.
            string printed = play.Do("tap raldatec", "tap briterex");
            Assert.Contains("Open URL: http://www.studio.example/games", printed);
            Assert.Contains("Open URL: http://www.charity.example/", printed);
            Assert.Equal(2, printed.Split('\n').Count(line => line.StartsWith("Analytics: /Nightmare/ URL")));

            play.Do("tap optionsTap", "wait 1.5");
            Assert.Equal("Options", play.State);
            play.Do("tap back", "wait 2");
            Assert.Equal("Home", play.State);
            play.Do("tap onTap", "wait 1.5");
            Assert.Equal("WorldSelect", play.State);
        }
    }

    [Fact]
    public void WorldSelect_ShowsCompletionAndBearTotalThenBackAndWorld()
    {
        using (Play play = new Play("VERSION=2\nW:0_L:0_Stars=3\nW:0_L:1_Stars=2\nW:1_L:0_Stars=1"))
        {
            play.Do("wait 1", "tap onTap", "wait 1.5");
            // World 1 has 3 + 2 = 5 of its 36 bears, which is 13.9%, and world 2 has 1 of 27,
            // which is 3.7%, so the shown percentages are rounded down. The total is 6 of 63.
            Assert.Equal("complete: 13%", Node<UITextNode>("worldMenu/group/percent1").Text);
            Assert.Equal("complete: 3%", Node<UITextNode>("worldMenu/group/percent2").Text);
            Assert.Equal("6 / 63", Node<UITextNode>("worldMenu/group/bearCounter").Text);

            play.Do("tap back", "wait 2");
            Assert.Equal("Home", play.State);
            // Choosing world 2 must load only its own level menu.
            play.Do("tap onTap", "wait 1.5", "tap world2", "wait 1.5");
            Assert.Equal("LevelSelect", play.State);
            Assert.NotNull(GameObject.Find("levelMenu2"));
            Assert.Null(GameObject.Find("levelMenu1"));
        }
    }

    [Fact]
    public void LevelSelect_ShowsBearsAndLocksWigglesLockedAndStartsOpen()
    {
        using (Play play = new Play("VERSION=2\nW:0_L:0_Stars=2"))
        {
            play.Do("wait 1", "tap onTap", "wait 1.5", "tap world1", "wait 1.5");
            // With two bears on level 1, the first two bear icons are on and the third off.
            Assert.Equal(new[] { "bearOn", "bearOn", "bearOff" },
                new[] { 1, 2, 3 }.Select(b => Node<UITextureNode>("levelMenu1/group/level1/bear" + b).Texture.name));
            Assert.False(Locked("levelMenu1", 2));
            // Two bears in all leave level 2 open and level 3 locked, and level 3's fully visible
            // count says 4.
            Assert.True(Locked("levelMenu1", 3));
            UITextNode needs = Node<UITextNode>("levelMenu1/group/level3/lockCount");
            Assert.Equal("4", needs.Text);
            Assert.Equal(1f, needs.Transparency);

            UITransformNode lockIcon = Node<UITransformNode>("levelMenu1/group/level3/lockIcon");
            Vector2 rest = lockIcon.Position;
            // Tapping a locked level shakes its icon in x, settling back within 0.7 s, and the
            // state stays in level select.
            play.Do("tap level3", "wait 0.1");
            Assert.NotEqual(rest.x, lockIcon.Position.x);
            play.Do("wait 0.6");
            Assert.Equal(rest.x, lockIcon.Position.x);
            Assert.Equal("LevelSelect", play.State);

            play.Do("tap back", "wait 1.5");
            Assert.Equal("WorldSelect", play.State);
            play.Do("tap world1", "wait 1.5", "tap level2", "wait 0.25");
            // 0.25 s after an open level is tapped, its menu group is mid-fade and the state has
            // not changed yet. A second later, level index 1 is running.
            float group = Node<UITransformNode>("levelMenu1/group").Transparency;
            Assert.True(group > 0f && group < 1f, "group " + group);
            Assert.Equal("LevelSelect", play.State);
            play.Do("wait 1");
            Assert.Equal("Game", play.State);
            Assert.Equal(1, GameManager.Instance.CurrentLevel);
        }
    }

    [Fact]
    public void Pause_ResumesRestartsQuitsAndNamesTheLevel()
    {
        // Eight levels of world 1 are saved at three bears each.
        string saved = "VERSION=2\n" + string.Join("\n", Enumerable.Range(0, 8).Select(l => "W:0_L:" + l + "_Stars=3"));
        using (Play play = new Play(saved))
        {
            play.ToLevel(0, 0);
            play.Do("tap pause", "wait 0.5");
            Assert.Equal("Pause", play.State);
            Assert.Equal("Blood-1", Node<UITextNode>("pauseMenu/title").Text);
            play.Do("tap onResume", "wait 0.5");
            Assert.Equal("Game", play.State);

            play.Do("drag joystick 60 0", "wait 1", "release");
            Assert.True(PlayerControl.Instance.Position.x > 0.5f);
            play.Do("tap pause", "wait 0.5", "tap onRestart", "wait 1.5");
            Assert.Equal("Game", play.State);
            // After the player walks past x 0.5, restart must bring them back within 0.2 of x 0.
            Assert.InRange(PlayerControl.Instance.Position.x, -0.2f, 0.2f);

            play.Do("tap pause", "wait 0.5", "tap onQuit", "wait 1.5");
            Assert.Equal("LevelSelect", play.State);

            // Quit leads to level select. Going back and into world 2, level 1 must then show that
            // level's name in the pause title.
            play.Do("tap back", "wait 1.5", "tap world2", "wait 1.5", "tap level1", "wait 3", "tap pause", "wait 0.5");
            Assert.Equal("Pause", play.State);
            Assert.Equal("Brain-1", Node<UITextNode>("pauseMenu/title").Text);
        }
    }

    [Fact]
    public void Options_ToggleResetOnThirdTapRollCreditsAndLastAcrossStarts()
    {
        string saved;
        using (Play play = new Play("VERSION=2\nW:0_L:0_Stars=3"))
        {
            play.Do("wait 1", "tap optionsTap", "wait 1.5");
            UITextNode screen = Node<UITextNode>("optionsMenu/group/screenControlsText");
            UITextNode audio = Node<UITextNode>("optionsMenu/group/audioControlsText");
            Assert.Equal("Visible", screen.Text);
            Assert.Equal("Enabled", audio.Text);
            // Both toggles go in one `Do`. The audio toggle also sets the listener volume: 0 when
            // disabled, 1 when enabled.
            play.Do("tap onScreenControls", "tap audio");
            Assert.Equal("Hidden", screen.Text);
            Assert.Equal("Disabled", audio.Text);
            Assert.Equal(0f, AudioListener.volume);
            play.Do("tap audio");
            Assert.Equal("Enabled", audio.Text);
            Assert.Equal(1f, AudioListener.volume);
            // This last audio tap leaves audio disabled, which is the state the second session
            // must load.
            play.Do("tap audio");

            UITextNode reset = Node<UITextNode>("optionsMenu/group/resetText");
            // The first two reset taps only change the prompt; the third clears the stars.
            play.Do("tap resetData");
            Assert.Equal("Really, Reset Save Data?", reset.Text);
            play.Do("tap resetData");
            Assert.Contains("WARNING", reset.Text);
            Assert.Equal(3, PlayerPrefs.GetInt("W:0_L:0_Stars"));
            play.Do("tap resetData");
            Assert.Equal("Data Successfully Cleared", reset.Text);
            Assert.False(PlayerPrefs.HasKey("W:0_L:0_Stars"));

            play.Do("tap credits", "wait 1");
            Assert.Equal("Credits", play.State);
            saved = File.ReadAllText(PlayerPrefs.FilePath);
        }
        // The second session starts from the file the first one wrote. Both options must still be
        // off and the cleared stars still gone.
        using (Play again = new Play(saved))
        {
            again.Do("wait 1");
            Assert.Equal("Hidden", Node<UITextNode>("optionsMenu/group/screenControlsText").Text);
            Assert.Equal("Disabled", Node<UITextNode>("optionsMenu/group/audioControlsText").Text);
            Assert.Equal(0f, AudioListener.volume);
            Assert.False(PlayerPrefs.HasKey("W:0_L:0_Stars"));
        }
    }

    [Fact]
    public void Credits_PagesFadeInTurnLastLongestThenHomeAndSkipGoesHome()
    {
        using (Play play = new Play())
        {
            play.Do("wait 1", "tap optionsTap", "wait 1.5", "tap credits", "wait 0.6");
            Assert.Equal("Credits", play.State);
            UITransformNode[] pages = new[] { 1, 2, 3 }.Select(p => Node<UITransformNode>("creditsMenu/creditsPage" + p)).ToArray();
            // `firstSeen` holds the step at which each page first shows, -1 until then, and
            // `shown` counts the steps in which each page is visible.
            int[] firstSeen = { -1, -1, -1 }, shown = new int[3];
            bool fading = false;
            // Steps of 0.25 s, at most 120 (30 s), run until the credits leave.
            for (int step = 0; step < 120 && play.State == "Credits"; step++)
            {
                // No sample may have two pages visible at once.
                Assert.True(pages.Count(p => p.Transparency > 0f) <= 1, "two pages at once");
                for (int p = 0; p < 3; p++)
                {
                    if (pages[p].Transparency <= 0f) continue;
                    if (firstSeen[p] < 0) firstSeen[p] = step;
                    shown[p]++;
                    // Any sample with partial transparency proves that a fade took place.
                    fading |= pages[p].Transparency < 1f;
                }
                play.Do("wait 0.25");
            }
            Assert.True(fading);
            Assert.True(0 <= firstSeen[0] && firstSeen[0] < firstSeen[1] && firstSeen[1] < firstSeen[2], string.Join(",", firstSeen));
            // Pages 1 and 2 must show for about the same time, at most one step apart. Page 3 must
            // show at least ten steps (2.5 s) longer than page 1.
            Assert.InRange(shown[1], shown[0] - 1, shown[0] + 1);
            Assert.True(shown[2] >= shown[0] + 10, string.Join(",", shown));
            Assert.Equal("Home", play.State);

            // The 1.5 s wait lets home settle before the credits are rolled again and skipped 2 s
            // in.
            play.Do("wait 1.5", "tap optionsTap", "wait 1.5", "tap credits", "wait 2", "tap skip", "wait 1");
            Assert.Equal("Home", play.State);
        }
    }

    [Fact]
    public void SaveData_KeepsBestBearsTotalsAndUnlocks()
    {
        using (Play play = new Play("VERSION=2"))
        {
            play.ToLevel(0, 0);
            // Ten seconds of walking right reaches the exit with all three bears.
            play.Do("drag joystick 60 0", "wait 10", "release");
            Assert.Equal("LevelComplete", play.State);
            Assert.Equal(3, PlayerPrefs.GetInt("W:0_L:0_Stars"));

            // Again, jumping over the first bear: two bears saved this time.
            play.Do("wait 1", "tap restart", "wait 3");
            Assert.Equal("Game", play.State);
            // The two jump presses starting at 0.6 s carry the player over the first bear, and the
            // drag is repeated after each press to keep walking.
            play.Do("drag joystick 60 0", "wait 0.6", "press jump", "drag joystick 60 0", "wait 0.2",
                "press jump", "drag joystick 60 0", "wait 10", "release");
            Assert.Equal("LevelComplete", play.State);
            Assert.Equal("Bears saved:    2/3", Node<UITextNode>("levelCompleteMenu/bearCount").Text);
            // The stored best stays at 3, and the total stays at 3 rather than 3 + 2.
            Assert.Equal(3, PlayerPrefs.GetInt("W:0_L:0_Stars"));
            Assert.Equal(3, GameManager.Instance.TotalBearCount);

            play.Do("wait 1", "tap quit", "wait 1.5");
            Assert.Equal("LevelSelect", play.State);
            // With 3 bears, level 2 is open and level 3, which needs 4, stays locked.
            Assert.Equal("3 / 63", Node<UITextNode>("levelMenu1/group/bearCounter").Text);
            Assert.False(Locked("levelMenu1", 2));
            Assert.True(Locked("levelMenu1", 3));
        }
    }
}
