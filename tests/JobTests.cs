/*
 * Plays the game end to end through Play and checks each job by what it leaves behind: the save
 * file, PlayerPrefs, the active scene, UI objects, sound sources and the recorded Facebook and
 * AdMob calls. Each test gets its own data folder and leaderboard server. It drives time and input
 * only through Play's text commands, such as wait, drag, tap, level, next and menu, and reads
 * state through the Gm, Ui and Gc singletons. Leaving each using block disposes the Play, which
 * also fails the test if any script logged an error. FB.Calls and videosShown are read before
 * acting and checked as differences rather than as absolute counts.
 */
using System;
using System.IO;
using System.Linq;
using admob;
using Facebook.Unity;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>One test a job of shared/JOBS.md, played through the start's commands.</summary>
public class JobTests
{
    /// <summary>
    /// Reads settings.dat straight from the test's data folder, so assertions see what reached the
    /// disk rather than what GameController holds in memory. It throws if the file is missing or is
    /// not JSON.
    /// </summary>
    static JObject Save(Play p) => JObject.Parse(File.ReadAllText(Path.Combine(p.Data, "settings.dat")));

    [Fact]
    public void FirstStartSavesSetsPrefsAndOpensTheMenu()
    {
        using Play p = new Play();
        // With no save given, three seconds of waiting must carry a first start through loading
        // into the Main scene and create a fresh save at level 1.
        p.ToMenu();
        JObject save = Save(p);
        Assert.Equal(1, (int)save["level"]);
        Assert.StartsWith("English-", (string)save["playerID"]);
        Assert.Equal((string)save["playerID"], PlayerPrefs.GetString("ID"));
        // A first start turns on sound, effects, notifications and the tutorial, starts at note 0
        // and gives the player an anonymous name.
        foreach (string key in new[] { "SoundSettings", "SoundSFX", "Notification", "PlayerTutorial" })
            Assert.Equal(1, PlayerPrefs.GetInt(key));
        Assert.Equal(0, PlayerPrefs.GetInt("NoteId"));
        Assert.StartsWith("Anonymous", PlayerPrefs.GetString("PlayerName"));
        Assert.Equal("Main", SceneManager.GetActiveScene().name);
        // The connection check finishes on its own time, so Until runs frames for up to ten
        // seconds before checkConnection is read.
        Assert.True(p.Until(() => p.Gc.ConnectionChecked));
        Assert.True(p.Gc.checkConnection);
        Assert.Equal(p.Gc.menuClip, SoundManager.instance.musicSource.clip);
        Assert.True(SoundManager.instance.musicSource.isPlaying);
        Assert.True(p.Ui.menuUIGo.activeSelf);
        // By the time the menu shows, every menu item has finished its scale-in animation and sits
        // at unit scale.
        Assert.All(UnityEngine.Object.FindObjectOfType<StartMenuAnimation>().items, item => Assert.Equal(Vector3.one, item.localScale));
    }

    [Fact]
    public void LaterStartLoadsTheSave()
    {
        using Play p = new Play("{\"level\":3,\"playerID\":\"P-7\",\"scores\":[0,40,25]}");
        p.ToMenu();
        Assert.Equal(3, p.Gc.Level);
        Assert.Equal("P-7", p.Gc.PlayerID);
        Assert.Equal(25, p.Gc.GetScore(2));
    }

    [Fact]
    public void MenuShowsEveryLevelOnTheCurrentPage()
    {
        using Play p = new Play("{\"level\":3,\"scores\":[0,40]}");
        // After one second the loading spinner is up, and half a second later its z angle has
        // changed, which shows it turns while loading.
        p.Do("wait 1");
        Assert.True(p.Ui.loadingImage.gameObject.activeSelf);
        float angle = p.Ui.loadingImage.eulerAngles.z;
        p.Do("wait 0.5");
        Assert.NotEqual(angle, p.Ui.loadingImage.eulerAngles.z);
        p.ToMenu();
        Assert.False(p.Ui.loadingImage.gameObject.activeSelf);
        // Level 3 is reached and the scores are [0,40], so levels 1 to 3 show their best, with a
        // missing entry read as 0, and levels 4 and 5 show as locked on page 1.
        Assert.Equal(new[] { "1 best 40", "2 best 0", "3 best 0", "4 locked", "5 locked" }, p.Ui.lc.cells.Select(c => c.text));
        Assert.Equal(1, p.Ui.lc.page);
        Assert.False(p.Ui.levelSelectPanel.gameObject.activeSelf);
        Assert.False(p.Ui.SettingsPanel.gameObject.activeSelf);
        // The tip shown must be one of the entries of the tips list.
        Assert.Contains(p.Ui.tipsText[0].text, p.Ui.tips);
    }

    [Fact]
    public void ClickingALevelLaysItOut()
    {
        using Play p = new Play();
        p.StartLevel(1);
        Assert.Equal("Level", SceneManager.GetActiveScene().name);
        // Level 1 lays out three breakable bricks and two unbreakable ones. The bricks counter
        // starts at the breakable count, 3, and there are 3 lives.
        Assert.Equal(3, p.Gm.bricks.Count);
        Assert.Equal(2, p.Gm.notBreackableBricks.Count);
        Assert.Equal(new[] { "0", "3", "3" }, new[] { p.Ui.scoreText[0].text, p.Ui.livesText[0].text, p.Ui.bricksText[0].text });
        Assert.True(p.Ui.LevelUIGO.activeSelf);
        Assert.False(p.Ui.menuUIGo.activeSelf);
    }

    [Fact]
    public void DraggingMovesThePaddleByThePointerWithinTheWalls()
    {
        using Play p = new Play();
        p.StartLevel(1);
        Transform paddle = p.Gm.paddle.transform;
        // A drag moves the paddle by the pointer's movement. The first 100 puts it at about
        // 1.2028, the second is stopped at the wall bound 2.25, and -1000 stops at -2.25 on the
        // other side, while y stays on the paddle row at -4.5.
        p.Do("drag 100");
        Assert.Equal(1.2028f, paddle.position.x, 3);
        p.Do("drag 100");
        Assert.Equal(2.25f, paddle.position.x, 3);
        p.Do("drag -1000");
        Assert.Equal(-2.25f, paddle.position.x, 3);
        Assert.Equal(-4.5f, paddle.position.y, 3);
    }

    [Fact]
    public void ATapLaunchesTheBallAndAHeldPressDoesNot()
    {
        using Play p = new Play();
        p.StartLevel(1);
        Ball ball = p.Gm.balls.Single();
        // A drag is a held press rather than a tap, so the ball stays on the paddle.
        p.Do("drag 0.1");
        Assert.False(ball.ballInPlay);
        p.Do("tap", "wait 0.2");
        Assert.True(ball.ballInPlay);
        // The tap launches the ball straight up at ballSpeed, with no sideways part.
        Assert.Equal(new Vector3(0f, p.Gm.ballSpeed, 0f), ball.GetComponent<Rigidbody>().velocity);
    }

    [Fact]
    public void ABombSetsOffItsNeighbours()
    {
        using Play p = new Play("{\"level\":2}");
        p.StartLevel(2);
        Bricks plain = p.Gm.bricks.First(b => !b.bomb);
        // A brick's colour is its colors entry for its current strength, indexed at strength - 1,
        // so strength 1 shows colors[0].
        Assert.Equal(plain.colors[plain.strength - 1], plain.GetComponent<Renderer>().material.color);
        p.Do("tap", "wait 1.3");
        // The ball breaks the bomb alone; its fire takes the others, each scoring as it goes.
        Assert.True(p.Gm.bricks.Count < 10);
        Assert.True(int.Parse(p.Ui.scoreText[0].text) > 8);
    }

    [Fact]
    public void APowerupBrickDropsAPickupThatThePaddleCatches()
    {
        using Play p = new Play("{\"level\":3}");
        p.StartLevel(3);
        // One launch breaks the powerup brick and leaves one pickup falling. Nine more seconds let
        // the paddle catch it, which counts it as picked and takes it off the live count.
        p.Do("tap", "wait 1.5");
        Assert.Equal(1, p.Gm.powerupsCount);
        p.Do("wait 9");
        Assert.Equal(1, p.Gm.pickedPowerups);
        Assert.Equal(0, p.Gm.powerupsCount);
    }

    [Fact]
    public void LosingEveryBallEndsTheGame()
    {
        using Play p = new Play();
        p.StartLevel(1);
        // The ball goes up under the unbreakable brick on the right and comes down where the paddle was.
        string[] loseOne = { "drag 2000", "tap", "wait 0.5", "drag -2000", "wait 3" };
        // Each round of loseOne costs one life, and afterwards the ball is back on the paddle
        // rather than in play.
        p.Do(loseOne);
        Assert.Equal("2", p.Ui.livesText[0].text);
        Assert.False(p.Gm.balls.Single().ballInPlay);
        p.Do(loseOne);
        p.Do(loseOne);
        Assert.Equal("0", p.Ui.livesText[0].text);
        // The third loss empties the lives, sets Quit and shows the game-over panel, with all
        // three lost balls counted.
        Assert.True(p.Gm.Quit);
        Assert.True(p.Ui.gameoverPanel.gameObject.activeSelf);
        Assert.Equal(3, p.Gm.lostBalls);
    }

    [Fact]
    public void WinningALevelSavesUnlocksAndReports()
    {
        using Play p = new Play();
        // The video count is read before playing, so the check below expects exactly one more
        // video for the win.
        int videos = Admob.Instance().videosShown;
        p.WinLevelOne();
        Assert.Equal(2, p.Gc.Level);
        // Winning level 1 moves Level to 2 and saves the score, 9, at index 1, the slot of level
        // 1.
        Assert.Equal(9, (int)Save(p)["scores"][1]);
        Assert.Contains("LogAppEvent fb_mobile_level_achieved fb_level=2", FB.Calls);
        // The leaderboard post arrives in real time, so Until waits for the server to hold the
        // player before the entry is read. The entry ends with the score and the new level.
        Assert.True(p.Until(() => p.Server.Players.ContainsKey(p.Gc.PlayerID)));
        Assert.EndsWith("score=9 level=2", p.Server.Players[p.Gc.PlayerID]);
        Assert.Equal(videos + 1, Admob.Instance().videosShown);
        // The win panel reports the score, bricks broken, powerups picked and balls lost, in that
        // order.
        Assert.Equal(new[] { "9", "3", "0", "0" }, new[] { p.Ui.winGO.scoreText, p.Ui.winGO.bricksText, p.Ui.winGO.powerupsText, p.Ui.winGO.lostBallsText }.Select(t => t.text));
        Assert.True(p.Ui.gameoverPanel.gameObject.activeSelf);
        Assert.False(p.Ui.topPanGO.activeSelf);
    }

    [Fact]
    public void AfterAWinNextAndMenuLeadOn()
    {
        using Play p = new Play();
        p.WinLevelOne();
        // next starts level 2 straight from the win panel, and it must lay out 13 bricks with the
        // win and game-over panels hidden again.
        p.Do("next", "wait 3");
        Assert.Equal(2, p.Gc.selectedLevel.level);
        Assert.Equal(13, p.Gm.bricks.Count);
        Assert.False(p.Ui.winGO.gameObject.activeSelf);
        Assert.False(p.Ui.gameoverPanel.gameObject.activeSelf);
        Assert.True(p.Ui.topPanGO.activeSelf);
        // The centre bomb's fire takes every brick of level 2.
        p.Do("tap", "wait 6", "menu", "wait 5");
        Assert.Equal("Main", SceneManager.GetActiveScene().name);
        // Winning level 2 unlocks level 3, whose cell now shows a best of 0 instead of locked.
        Assert.Equal("3 best 0", p.Ui.lc.cells[2].text);
        // Choosing level 3 from the menu starts it with 7 bricks.
        p.Do("level 3", "wait 4");
        Assert.Equal(7, p.Gm.bricks.Count);
    }

    [Fact]
    public void TheSettingsButtonsStopAndResumeTheMusicAndClick()
    {
        using Play p = new Play();
        p.ToMenu();
        AudioSource music = SoundManager.instance.musicSource;
        // The music button stops the music source and plays the click through the effects source,
        // and pressing it again resumes the music.
        p.Do("music off");
        Assert.False(music.isPlaying);
        Assert.Equal(p.Gc.clickSound, SoundManager.instance.efxSource.clip);
        p.Do("music on");
        Assert.True(music.isPlaying);
    }

    [Fact]
    public void ShareSendsTheStoreLink()
    {
        using Play p = new Play();
        p.ToMenu();
        // The share intent is written to the console, so Console.Out is swapped for a StringWriter
        // and put back in finally even if the command throws.
        StringWriter output = new StringWriter();
        TextWriter console = Console.Out;
        Console.SetOut(output);
        try { p.Do("share"); }
        finally { Console.SetOut(console); }
        Assert.Contains("startActivity: setAction(ACTION_SEND) setType(text/plain) putExtra(EXTRA_SUBJECT, Brick Breaker - Snake -) putExtra(EXTRA_TEXT, https://play.google.com/store/apps/details?id=com.example.BrickBreakerSnake)", output.ToString());
    }

    [Fact]
    public void FacebookLogsActivationAtStartAndOnEachReturn()
    {
        // The count is taken before the Play is built. Startup logs one activation and pausing
        // logs none, so the first rise shows after pause, and resume adds the second.
        int before = FB.Calls.Count(c => c == "ActivateApp");
        using Play p = new Play();
        Assert.True(FB.IsInitialized);
        p.Do("pause");
        Assert.Equal(before + 1, FB.Calls.Count(c => c == "ActivateApp"));
        p.Do("resume");
        Assert.Equal(before + 2, FB.Calls.Count(c => c == "ActivateApp"));
    }

    [Fact]
    public void TheBannerShowsWhileTheTransitionIsClosed()
    {
        using Play p = new Play();
        p.ToMenu();
        // The banner is up in the menu, down 0.1 seconds into the move to level 1, and up again
        // once the move has finished.
        Assert.True(Admob.Instance().bannerShowing);
        p.Do("level 1", "wait 0.1");
        Assert.False(Admob.Instance().bannerShowing);
        p.Do("wait 4");
        Assert.True(Admob.Instance().bannerShowing);
        // After the banner is removed by hand, the banner command alone brings it back.
        Admob.Instance().removeBanner("defaultBanner");
        p.Do("banner");
        Assert.True(Admob.Instance().bannerShowing);
    }

    [Fact]
    public void NoAdsKeepsTheBannerAndVideosAway()
    {
        // The banner is removed before the Play, so any banner seen later comes from this run.
        // With noads set in the save, neither the banner nor the win's video may appear.
        Admob.Instance().removeBanner("defaultBanner");
        using Play p = new Play("{\"noads\":1}");
        int videos = Admob.Instance().videosShown;
        p.WinLevelOne();
        Assert.False(Admob.Instance().bannerShowing);
        Assert.Equal(videos, Admob.Instance().videosShown);
    }
}
