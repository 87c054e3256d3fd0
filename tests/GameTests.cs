/*
 * xUnit tests that drive the game with Host.run commands and check controller fields, saved
 * PlayerPrefs and console output. The constructor points PlayerPrefs at a fresh temp file and
 * redirects Console before Host.start, so scene 0 reads only this test's saves and its messages
 * reach log; Dispose undoes both. Host, Engine, Time and the ad stubs hold static state, so the
 * tests run one at a time and each one restarts the game.
 */
using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts the game through the host example with its own PlayerPrefs file and drives it as
// a player would.
public class GameTests : IDisposable
{
    /// <summary>
    /// It collects Debug.Log, print and Host output alike, so tests check messages with Contains.
    /// </summary>
    readonly StringWriter log = new StringWriter();
    readonly TextWriter console = Console.Out;

    public GameTests()
    {
        // GetTempFileName makes an empty file, which PlayerPrefs reads as holding no keys.
        PlayerPrefs.path = Path.GetTempFileName();
        Console.SetOut(log);
        Host.start();
    }

    public void Dispose()
    {
        Console.SetOut(console);
        File.Delete(PlayerPrefs.path);
    }

    static void run(params string[] commands)
    {
        foreach (var command in commands)
        {
            Host.run(command);
        }
    }

    /// <summary>
    /// Host.click refuses a level button that is not interactable, so a level above 1 is first
    /// saved as unlocked and the menu rebuilt; the format "00" makes loadLevel03 for 3, and wait
    /// 0.1 runs 6 frames for the load.
    /// </summary>
    static void play(int level)
    {
        if (level > 1)
        {
            PlayerPrefs.SetString("unlockLevel" + level, "unlock");
            Host.start();
        }
        run("click loadLevel" + level.ToString("00"), "wait 0.1");
    }

    static GameController game => Host.level;
    static int scene => SceneManager.GetActiveScene().buildIndex;
    static AudioSource music => game.GetComponent<AudioSource>();

    [Fact]
    public void MenuAppliesSavedUnlocksAndLockedButtonsIgnoreClicks()
    {
        File.WriteAllText(PlayerPrefs.path, "unlockLevel3=unlock\n");
        Host.start();
        Assert.False(Host.menu.lkImg3.gameObject.activeSelf);
        Assert.True(Host.menu.btn3.interactable);
        Assert.True(Host.menu.lkImg2.gameObject.activeSelf);
        Assert.False(Host.menu.btn2.interactable);
        // btn2 is locked, so Host.click only prints a notice, and twelve frames later nothing has
        // loaded.
        run("click loadLevel02", "wait 0.2");
        Assert.Equal(0, scene);
        Assert.False(Host.menu.loadingImage.gameObject.activeSelf);
    }

    [Fact]
    public void LoadingReadoutReaches100AndTheLevelRuns()
    {
        run("click loadLevel01");
        Assert.True(Host.menu.loadingImage.gameObject.activeSelf);
        string readouts = Host.menu.loadingText.text;
        // The frames are stepped one by one so the readout is sampled on each frame; the loop ends
        // at the scene change or after 20 frames.
        for (int frame = 0; scene == 0 && frame < 20; frame++)
        {
            readouts += " " + Host.menu.loadingText.text;
            Engine.Frame(1.0 / 60);
        }
        Assert.StartsWith("Loading 10%", readouts);
        Assert.EndsWith("Loading 100%", readouts);
        Assert.Equal(1, scene);
        Assert.Equal("Level : 1", game.text3.text);
    }

    [Fact]
    public void HowToPlayOpensAndCloses()
    {
        run("click howToPlayImgLoad");
        Assert.True(Host.menu.howToPlayImg.gameObject.activeSelf);
        run("click howToPlayImgLoadCancel");
        Assert.False(Host.menu.howToPlayImg.gameObject.activeSelf);
    }

    [Fact]
    public void ExitAsksCancelsAndQuitsDestroyingTheAdsInALevel()
    {
        foreach (int level in new[] { 0, 1 })
        {
            // Engine.boot clears Engine.quit, which the previous pass's exitConfirm set.
            Host.start();
            if (level > 0)
            {
                play(level);
            }
            var query = (Host.menu?.queryImage ?? game.queryImage).gameObject;
            run("click exitQuery");
            Assert.True(query.activeSelf);
            run("click exitCancelQuery");
            Assert.False(query.activeSelf);
            run("click exitConfirm");
            Assert.True(Engine.quit);
        }
        // Quit only sets Engine.quit, so Host.level is still level 1's controller here.
        foreach (var ad in new[] { "interstitial", "bannerView" })
        {
            var field = typeof(GameController).GetField(ad, BindingFlags.Instance | BindingFlags.NonPublic);
            Assert.False(((GoogleMobileAds.Api.Ad)field.GetValue(game)).IsLoaded());
        }
    }

    [Fact]
    public void LevelStartsWithAdsFirstBallAndScaleOne()
    {
        // This is set after the constructor's Host.start, and play(1) does not restart, so only
        // the level's own code can bring the scale back to 1.
        Time.timeScale = 0.5f;
        play(1);
        Assert.Contains("HandleInterstitialLoaded event received", log.ToString());
        Assert.Contains("HandleAdLoaded event received", log.ToString());
        Assert.True(Advertisement.IsReady(null));
        Assert.True(game.ballSets[0].activeSelf);
        Assert.False(game.ballSets[1].activeSelf);
        Assert.False(game.ballIcons[0].gameObject.activeSelf);
        Assert.True(game.ballIcons[1].gameObject.activeSelf);
        Assert.False(game.cam.activeSelf);
        Assert.Equal("Level : 1", game.text3.text);
        Assert.Equal(1, Time.timeScale);
    }

    [Fact]
    public void AxesRollTheBallAndPitchFollowsSpeed()
    {
        play(1);
        // This runs sixty frames; with the stub's AddForce adding straight to velocity, x near 30
        // means about 0.5 a frame at axis 1, and z gets half that.
        run("axis 1 0.5", "wait 1");
        var velocity = game.ballSets[0].GetComponent<Rigidbody>().velocity;
        Assert.InRange(velocity.x, 29, 32);
        Assert.Equal(velocity.x / 2, velocity.z, 3);
        Assert.InRange(PlayerController.ballRollingSound.pitch, velocity.magnitude - 1, velocity.magnitude);
    }

    [Fact]
    public void ClockRunsInScaledTimeAndStopsWhilePausedAndAfterAWin()
    {
        play(1);
        run("wait 2");
        Assert.Equal("Time : 00:02", game.text4.text);
        // While paused the time scale is 0, so the 180 frames of wait 3 add no scaled seconds.
        run("click pauseGame", "wait 3", "click unPauseGame");
        Assert.Equal("Time : 00:02", game.text4.text);
        run("touch GoldCoin", "wait 3");
        Assert.Equal("Time : 00:02", game.text4.text);
    }

    [Fact]
    public void CoinWinsTheLevelAndUnlocksTheNext()
    {
        play(1);
        // touch sends OnTriggerEnter to the active ball with the coin's Collider; after half a
        // second of play the saved time still reads 00:00.
        run("axis 1 0", "wait 0.5", "axis 0 0", "touch GoldCoin");
        var ball = game.ballSets[0];
        Assert.Equal(0, ball.GetComponent<Rigidbody>().velocity.magnitude, 1);
        Assert.True(ball.GetComponent<Halo>().enabled);
        Assert.True(ball.GetComponent<ParticleSystem>().isPlaying);
        Assert.Equal("00:00", PlayerPrefs.GetString("completedLevel1"));
        // With no active ball or no coin left, Host prints its notice instead.
        run("touch GoldCoin");
        Assert.Contains("Nothing tagged GoldCoin to touch", log.ToString());
        run("wait 1");
        Assert.True(game.img1.gameObject.activeSelf);
        Assert.StartsWith("Level Completed.", game.text1.text);
        Assert.False(game.img2.gameObject.activeSelf);
        run("wait 5");
        Assert.Equal("Play\nLevel : 2", game.text2.text);
        Assert.True(game.btn3.gameObject.activeSelf && game.btn4.gameObject.activeSelf && game.btn5.gameObject.activeSelf);
        Assert.Equal("unlock", PlayerPrefs.GetString("unlockLevel2"));
        Assert.Contains("HandleInterstitialOpened event received", log.ToString());
        // The restarted menu reads the saved unlock back from the file.
        Host.start();
        Assert.True(Host.menu.btn2.interactable);
    }

    [Fact]
    public void LastLevelShowsOnlyTheCongratulations()
    {
        play(15);
        run("touch GoldCoin", "wait 7");
        Assert.StartsWith("Game Over \n \n Congratulations!!", game.text1.text);
        Assert.False(game.img2.gameObject.activeSelf);
        Assert.False(game.btn3.gameObject.activeSelf);
        Assert.Equal("", PlayerPrefs.GetString("unlockLevel16"));
        Assert.DoesNotContain("HandleInterstitialOpened", log.ToString());
    }

    [Fact]
    public void LeavingDuringTheWinWaitKeepsTheNextLevelUnlocked()
    {
        play(1);
        // The player leaves at 2 s, before the 6 s mark at which the coin test checks the unlock,
        // yet the key must still be saved.
        run("touch GoldCoin", "wait 2", "click loadMainMenu", "wait 6");
        Assert.Equal("unlock", PlayerPrefs.GetString("unlockLevel2"));
        Assert.True(Host.menu.btn2.interactable);
    }

    [Fact]
    public void FallsSpendLivesUntilGameOverAndTheClockStops()
    {
        play(1);
        run("touch ground");
        Assert.False(PlayerController.ballRollingSound.isPlaying);
        run("wait 2.1");
        Assert.True(game.ballSets[1].activeSelf);
        Assert.False(game.ballSets[0].activeSelf);
        Assert.False(game.ballIcons[1].gameObject.activeSelf);
        Assert.True(game.ballIcons[2].gameObject.activeSelf);
        // Five falls, each followed by 126 frames, spend the five balls: after the fourth the end
        // panel is still hidden, and the fifth brings game over.
        run("touch ground", "wait 2.1", "touch ground", "wait 2.1", "touch ground", "wait 2.1");
        Assert.False(game.img1.gameObject.activeSelf);
        run("touch ground", "wait 2.1");
        Assert.Equal("Game Over!! \n All life lost!!", game.text1.text);
        Assert.True(game.btn1.gameObject.activeSelf && game.btn2.gameObject.activeSelf);
        Assert.Contains("HandleInterstitialOpened event received", log.ToString());
        string clock = game.text4.text;
        run("wait 5");
        Assert.Equal(clock, game.text4.text);
    }

    [Fact]
    public void NextReplayAndMenuLoadTheirScenes()
    {
        // One frame after the click is enough for the scene to switch here.
        play(2);
        run("click playNextLevel");
        Assert.Equal(3, scene);
        run("touch ground", "click playCurrentLevel");
        Assert.Equal(3, scene);
        Assert.True(game.ballSets[0].activeSelf);
        // BannerView.all outlives scene loads and screen counts only loaded banners, so the
        // banners of earlier level loads must stop reporting loaded.
        Assert.Contains("Banners on screen 1", Host.screen());
        run("click loadMainMenu");
        Assert.Equal(0, scene);
        Assert.NotNull(Host.menu);
        Assert.Contains("Banners on screen 0", Host.screen());
    }

    [Fact]
    public void PauseFreezesAndResumeRespectsTheMusicChoice()
    {
        play(1);
        run("click pauseGame");
        Assert.True(game.pauseImg.gameObject.activeSelf);
        Assert.Equal(0, Time.timeScale);
        Assert.False(PlayerController.ballRollingSound.isPlaying);
        Assert.False(music.isPlaying);
        run("click unPauseGame");
        Assert.False(game.pauseImg.gameObject.activeSelf);
        Assert.Equal(1, Time.timeScale);
        Assert.True(PlayerController.ballRollingSound.isPlaying);
        Assert.True(music.isPlaying);
        // The toggle pauses the music by choice, so resuming restarts only the rolling sound.
        run("toggle", "click pauseGame", "click unPauseGame");
        Assert.True(PlayerController.ballRollingSound.isPlaying);
        Assert.False(music.isPlaying);
    }

    [Fact]
    public void MusicToggleSwitchesAndSavesTheChoice()
    {
        play(1);
        run("toggle");
        Assert.False(music.isPlaying);
        Assert.Equal("paused", PlayerPrefs.GetString("musicPausedByUser"));
        run("toggle");
        Assert.True(music.isPlaying);
        Assert.Equal("not-paused", PlayerPrefs.GetString("musicPausedByUser"));
    }

    [Fact]
    public void UnityAdFreezesTheGameUntilItFinishes()
    {
        play(1);
        // The ad stub counts unscaled seconds, so its 3 s run on at time scale 0: about 1 s is
        // left after wait 2 and the click's own frame, and it runs out about 60 frames into wait
        // 1.5.
        run("click ShowAd", "wait 2");
        Assert.True(Advertisement.isShowing);
        Assert.Equal(0, Time.timeScale);
        run("wait 1.5");
        Assert.Contains("Ad Finished. Rewarding player...", log.ToString());
        Assert.Equal(1, Time.timeScale);
    }

    [Fact]
    public void StonesSpinTenDegreesASecondBothWays()
    {
        play(1);
        // The stub never wraps eulerAngles, so a change of 10 shows without a jump at 0 or 360.
        float forward = Host.stones[0].eulerAngles.y, reverse = Host.stones[1].eulerAngles.y;
        run("wait 1");
        Assert.Equal(10, Host.stones[0].eulerAngles.y - forward, 2);
        Assert.Equal(-10, Host.stones[1].eulerAngles.y - reverse, 2);
    }

    [Fact]
    public void TimerTextPadsMinutesAndSeconds()
    {
        // The method is private, so it is reached by reflection, on a GameController with no
        // GameObject; 6000 s gives 100:00, so minutes are not held to two digits.
        var format = typeof(GameController).GetMethod("getTimerInMinSec", BindingFlags.Instance | BindingFlags.NonPublic);
        foreach (var (seconds, text) in new[] { (5, "00:05"), (65, "01:05"), (600, "10:00"), (6000, "100:00") })
        {
            Assert.Equal(text, format.Invoke(new GameController(), new object[] { seconds }));
        }
    }
}
