/*
 * Checks the save and menu rules through `Play` sessions. These cover old saves remapped once to
 * new level indexes, bear-count unlocks and debug unlocking, and world completion percentages.
 * They also cover the three-tap reset, transitions ignored from the wrong state, and credits
 * starting cleanly on a second roll. Save text is built with the local `Stars` helper, and menu
 * nodes and locks are read through `MenuTests.Node` and `MenuTests.Locked`.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The rules the menus rest on, where they could really break.
public class MenuRuleTests
{
    /// <summary>
    /// Each result ends with a newline, so several can be concatenated into one save text. For
    /// example, Stars(0, 1, 2) gives "W:0_L:1_Stars=2\n".
    /// </summary>
    static string Stars(int world, int level, int stars) { return "W:" + world + "_L:" + level + "_Stars=" + stars + "\n"; }

    [Fact]
    public void Migration_MovesEveryOldIndexToItsNewOneAndOnlyOnce()
    {
        // Old save: levels 0-8 of world 1, old level i holding i + 1 bears (so each can be traced).
        string old = string.Concat(Enumerable.Range(0, 9).Select(i => Stars(0, i, i + 1)));
        // `movedTo[i]` is the new index of old level i. Old level 1, holding 2 bears, must
        // reappear at index 3, and indexes 1, 2 and 5 must be left empty.
        int[] movedTo = { 0, 3, 4, 6, 7, 8, 9, 10, 11 };
        string saved;
        using (Play play = new Play(old))
        {
            play.Do("wait 1");
            for (int i = 0; i < 9; i++) Assert.Equal(i + 1, PlayerPrefs.GetInt("W:0_L:" + movedTo[i] + "_Stars"));
            foreach (int gone in new[] { 1, 2, 5 }) Assert.False(PlayerPrefs.HasKey("W:0_L:" + gone + "_Stars"), "level " + gone);
            play.Do("tap optionsTap", "wait 1.5", "tap audio");   // something that saves
            saved = File.ReadAllText(PlayerPrefs.FilePath);
        }
        // Loading the written file again must leave every key where it is. A second remapping
        // would shift the keys again and fail these checks.
        using (Play again = new Play(saved))
        {
            again.Do("wait 1");
            for (int i = 0; i < 9; i++) Assert.Equal(i + 1, PlayerPrefs.GetInt("W:0_L:" + movedTo[i] + "_Stars"));
            Assert.False(PlayerPrefs.HasKey("W:0_L:1_Stars"));
        }
    }

    [Fact]
    public void Unlock_OpensAtTheExactBearLockAndDebugModeOpensAll()
    {
        // 4 bears: Blood-3 needs exactly 4, Blood-4 needs 6.
        using (Play play = new Play("VERSION=2\n" + Stars(0, 0, 3) + Stars(0, 1, 1)))
        {
            // With 3 + 1 = 4 bears, level 3's lock icon must be clear and level 4's fully opaque.
            play.Do("wait 1", "tap onTap", "wait 1.5", "tap world1", "wait 1.5");
            Assert.False(MenuTests.Locked("levelMenu1", 3));
            Assert.True(MenuTests.Locked("levelMenu1", 4));

            // Debug mode is set after the first visit, so the level menu is reopened to show level
            // 12 open. Tapping it starts level index 11.
            GameManager.Instance.debugMode = true;
            play.Do("tap back", "wait 1.5", "tap world1", "wait 1.5");
            Assert.False(MenuTests.Locked("levelMenu1", 12));
            play.Do("tap level12", "wait 1.5");
            Assert.Equal("Game", play.State);
            Assert.Equal(11, GameManager.Instance.CurrentLevel);
        }
    }

    [Fact]
    public void WorldPercent_IsHundredOnlyWhenEveryBearIsSaved()
    {
        // World 1 holds twelve levels at 3 bears, 36 in all. World 2 holds nine levels with the
        // last at 2, which is 26 of 27, or 96.3%, shown as 96. The total is 62 of 63.
        string saved = "VERSION=2\n" + string.Concat(Enumerable.Range(0, 12).Select(l => Stars(0, l, 3)))
            + string.Concat(Enumerable.Range(0, 9).Select(l => Stars(1, l, l == 8 ? 2 : 3)));
        using (Play play = new Play(saved))
        {
            play.Do("wait 1", "tap onTap", "wait 1.5");
            Assert.Equal("complete: 100%", MenuTests.Node<UITextNode>("worldMenu/group/percent1").Text);
            Assert.Equal("complete: 96%", MenuTests.Node<UITextNode>("worldMenu/group/percent2").Text);
            Assert.Equal("62 / 63", MenuTests.Node<UITextNode>("worldMenu/group/bearCounter").Text);
        }
    }

    [Fact]
    public void Reset_NeedsThreeTapsInOneVisitOfOptions()
    {
        using (Play play = new Play("VERSION=2\n" + Stars(0, 0, 3)))
        {
            // Two taps, then leaving and returning, must restart the count. One tap after
            // returning shows only the first prompt, and the stars remain.
            play.Do("wait 1", "tap optionsTap", "wait 1.5", "tap resetData", "tap resetData", "tap back", "wait 2");
            play.Do("tap optionsTap", "wait 1.5", "tap resetData");
            Assert.Equal("Really, Reset Save Data?", MenuTests.Node<UITextNode>("optionsMenu/group/resetText").Text);
            Assert.Equal(3, PlayerPrefs.GetInt("W:0_L:0_Stars"));
            play.Do("tap resetData", "tap resetData");
            Assert.False(PlayerPrefs.HasKey("W:0_L:0_Stars"));
        }
    }

    [Fact]
    public void Transitions_AreRefusedFromTheWrongState()
    {
        using (Play play = new Play())
        {
            play.Do("wait 1");
            // These calls come directly while the home screen is up, and a second later the state
            // must still be Home.
            GameManager.Instance.SetWorld(1);
            GameManager.Instance.SetLevel(0, 0);
            GameManager.Instance.Pause();
            GameManager.Instance.ReloadLevel();
            play.Do("wait 1");
            Assert.Equal("Home", play.State);

            play.Do("tap onTap", "wait 1.5", "tap world1", "wait 1.5");
            // From level select, the pause, unpause, options and main menu calls must leave both
            // the state and world 1's level menu unchanged.
            GameManager.Instance.Pause();
            GameManager.Instance.Unpause();
            GameManager.Instance.Options();
            GameManager.Instance.MainMenu();
            play.Do("wait 1");
            Assert.Equal("LevelSelect", play.State);
            Assert.NotNull(GameObject.Find("levelMenu1"));
        }
    }

    [Fact]
    public void Credits_RolledAgainAfterASkipStartWithTheFirstPageFadingIn()
    {
        using (Play play = new Play())
        {
            // The credits are skipped 3 s in, after the first page has had time to show.
            play.Do("wait 1", "tap optionsTap", "wait 1.5", "tap credits", "wait 3", "tap skip", "wait 1.5");
            Assert.Equal("Home", play.State);
            play.Do("tap optionsTap", "wait 1.5", "tap credits", "wait 0.6");
            Assert.Equal("Credits", play.State);
            // 0.6 s into the second roll, page 1 must be below full opacity, fading in rather than
            // starting fully shown.
            float first = MenuTests.Node<UITransformNode>("creditsMenu/creditsPage1").Transparency;
            Assert.True(first < 1f, "page 1 starts at " + first);
        }
    }
}
