/*
 * Runs one level: each frame it watches the static flags PlayerController raises, and on a coin
 * pickup it saves the finish time, unlocks the next level in PlayerPrefs and shows the win panel.
 * On a fall it swaps in the next ball set, or shows the game-over panel when none are left. The
 * instantiateProcess flag makes sure each event starts only one handling coroutine. It also runs
 * the level timer, pause and the music preference, and it creates, shows and destroys a Mobile Ads
 * interstitial and banner, plus optional Unity Ads.
 */
using GoogleMobileAds.Api;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;
using UnityEngine.SceneManagement;

public class GameController : MonoBehaviour {

    public Image img1, img2, queryImage, pauseImg;
    public Text text1, text2, text3, text4;
    int currentSceneIndex;
    int lastSceneIndex;
    /// <summary>
    /// Update starts a coroutine only while this is true, and each coroutine clears it first, so a
    /// flag that stays set does not start a new coroutine every frame.
    /// </summary>
    bool instantiateProcess;
    public Image[] ballIcons;
    public Button btn1, btn2, btn3, btn4, btn5;
    /// <summary>
    /// Indexed by ballSetNum, which starts at 0; each crash activates the next set and hides the
    /// matching entry in ballIcons.
    /// </summary>
    public GameObject[] ballSets;

    bool gameOver;

    public GameObject cam;

    /// <summary>
    /// Adds up scaled frame time, so it stops while pauseGame holds timeScale at 0.
    /// </summary>
    float timer;

    int ballSetNum;

    Vector3 startPos;

    AudioSource music;
    public Toggle musicOnOffButton;

    private InterstitialAd interstitial;
    private BannerView bannerView;

    /// <summary>
    /// Resets per-level state, and sets timeScale back to 1 because timeScale is global and
    /// outlives scene loads, so a level left while paused would otherwise start frozen.
    /// </summary>
    void Start()
    {
        RequestInterstitial();

        ballSetNum = 0;
        // Scene 0 is the main menu (loadMainMenu loads it), so a level's number is its build
        // index.
        currentSceneIndex = SceneManager.GetActiveScene().buildIndex;   //current scene
        // With 16 scenes in the build, this is 15, the index of the final level.
        lastSceneIndex = SceneManager.sceneCountInBuildSettings - 1;   //count minus 1
        instantiateProcess = true;
        ballSets[ballSetNum].SetActive(true);
        ballIcons[ballSetNum].gameObject.SetActive(false);
        cam.SetActive(false);
        text3.text = "Level : " + currentSceneIndex;
        gameOver = false;
        music = GetComponent<AudioSource>();
        Time.timeScale = 1;
        
        RequestBanner();
    }

    /// <summary>
    /// Awake runs before Start, so both ad SDKs are initialised before Start requests the
    /// interstitial and banner.
    /// </summary>
    void Awake()
    {
        MobileAds.Initialize("YOUR_ADMOB_APP_ID");

        Advertisement.Initialize("YOUR_UNITY_ADS_GAME_ID", false);
    }
  
    void Update()
    {
        // gotCoin stays true after the pickup, so only the instantiateProcess gate keeps levelWin
        // from restarting every frame.
        if ( (PlayerController.gotCoin) && instantiateProcess)
        {
            StartCoroutine(levelWin());
        }

        // ballCrashedProcess clears fallen itself; the gate still blocks a second start in the
        // same frame.
        if ( (PlayerController.fallen) && instantiateProcess)
        {
            StartCoroutine(ballCrashedProcess());
        }


        //timer
        if (gameOver == false)
        {
            // For example, 75.4 s accumulated is cast to 75 and shown as "Time : 01:15".
            timer +=  Time.deltaTime;
            text4.text = "Time : " + getTimerInMinSec((int)timer);
        }
    }

    IEnumerator levelWin()
    {
        instantiateProcess = false;
        gameOver = true;

        //time calc
        string winTime = getTimerInMinSec((int)timer);
        text4.text = "Time : " + winTime;
        // Stores the formatted string, so finishing level 3 in 75 s saves "01:15" under
        // completedLevel3.
        PlayerPrefs.SetString("completedLevel" + currentSceneIndex, winTime);

        yield return new WaitForSeconds(1f);

        //new layout or windows for level win screen.
        img1.gameObject.SetActive(true);

        // The final level shows only the closing message, with no next-level buttons and no
        // interstitial.
        if (currentSceneIndex == lastSceneIndex)
        {
            text1.text = "Game Over \n \n Congratulations!! \n \n You Have Completed All Stages";
        }
        else
        {
            text1.text = "Level Completed.  \n \n Next Level Unlocked \n \n Next Level Loading...";
            int nextLevel = currentSceneIndex + 1;
            // Saved as the text says it, so leaving the scene during the 5 s wait keeps the unlock.
            // MainMenuController compares this value with "unlock" exactly.
            PlayerPrefs.SetString("unlockLevel" + nextLevel, "unlock");
            yield return new WaitForSeconds(5f);
            img2.gameObject.SetActive(true);
            text2.text = "Play\nLevel : " + nextLevel;
            btn3.gameObject.SetActive(true);
            btn4.gameObject.SetActive(true);
            btn5.gameObject.SetActive(true);

            // The interstitial is requested only in Start; if it has not loaded by now it is
            // skipped, not waited for.
            if (this.interstitial.IsLoaded())
            {
                this.interstitial.Show();
            }
        }
    }

    /// <summary>
    /// Clears fallen at once so the next fall can be seen, then waits 2 s before swapping balls.
    /// </summary>
    IEnumerator ballCrashedProcess()
    {
        instantiateProcess = false;
        PlayerController.fallen = false;
        yield return new WaitForSeconds(2f);

        // Ball sets 0 through 4 are used, so the player has five balls; a fall with ballSetNum at
        // 4 ends the game.
        if (ballSetNum < 4)
        {
            ballSets[ballSetNum + 1].SetActive(true);  
            ballSets[ballSetNum].SetActive(false);
            ballIcons[ballSetNum + 1].gameObject.SetActive(false);
            ballSetNum++;
            // Set again only when play continues, so after game over neither coroutine can start
            // again.
            instantiateProcess = true;
        }
        else
        {
            //new layout or windows for game failed screen.
            gameOver = true;
            img1.gameObject.SetActive(true);
            text1.text = "Game Over!! \n All life lost!!";
            btn1.gameObject.SetActive(true);
            btn2.gameObject.SetActive(true);

            if (this.interstitial.IsLoaded())
            {
                this.interstitial.Show();
            }
        }
    }

    /// <summary>
    /// Depends on levels being in consecutive build order; its buttons appear only when a next
    /// level exists.
    /// </summary>
    public void playNextLevel()
    {
        SceneManager.LoadScene(currentSceneIndex + 1);
    }

    public void playCurrentLevel()
    {
        SceneManager.LoadScene(currentSceneIndex);
    }
    public void exitQuery()
    {
        queryImage.gameObject.SetActive(true);
    }
    public void exitCancelQuery()
    {
        queryImage.gameObject.SetActive(false);
    }
    public void exitConfirm()
    {
        if (this.interstitial != null)
        {
            this.interstitial.Destroy();
        }

        if (bannerView != null)
        {
            bannerView.Destroy();
        }

        Application.Quit();
    }

    /// <summary>
    /// The ads outlive the scene, and the next level's controller starts with none, so they are
    /// destroyed when this level unloads.
    /// </summary>
    void OnDestroy()
    {
        if (this.interstitial != null)
        {
            this.interstitial.Destroy();
        }

        if (bannerView != null)
        {
            bannerView.Destroy();
        }
    }

    /// <summary>
    /// timeScale 0 freezes physics, the timer and WaitForSeconds waits, but audio keeps playing, so
    /// both sources are paused here by hand.
    /// </summary>
    public void pauseGame()
    {
        pauseImg.gameObject.SetActive(true);
        PlayerController.ballRollingSound.Pause();
        Time.timeScale = 0;
        music.Pause();
    }
    public void unPauseGame()
    {
        pauseImg.gameObject.SetActive(false);
        Time.timeScale = 1;
        PlayerController.ballRollingSound.Play();
        // Resumes music only if the toggle did not save "paused", a choice that lasts across
        // scenes and sessions.
        if (PlayerPrefs.GetString("musicPausedByUser") != "paused")
        {
            music.Play();
        }
    }
    public void loadMainMenu()
    {
        SceneManager.LoadScene(0);
    }

    /// <summary>
    /// Zero-pads both parts to two digits: 605 gives min 10, sec 5 and returns "10:05"; 6000 s or
    /// more gives three-digit minutes.
    /// </summary>
    string getTimerInMinSec(int timer)
    {
        int min = timer / 60;
        int sec = timer % 60;
        string minText = string.Empty + min;
        string secText = string.Empty + sec;
        if (min < 10)
        {
            minText = "0" + min;
        }
        if (sec < 10)
        {
            secText = "0" + sec;
        }
        return minText + ":" + secText;
    }
    
    /// <summary>
    /// Saves the choice so unPauseGame and later sessions follow it.
    /// </summary>
    public void toggleMusicOnOff()
    {
        if (musicOnOffButton.isOn)
        {
            music.Play();
            PlayerPrefs.SetString("musicPausedByUser", "not-paused");
        }
        else
        {
            music.Pause();
            PlayerPrefs.SetString("musicPausedByUser", "paused");
        }
    }

    public void ShowAd(string zone = "")
    {
        // An empty zone becomes null, the value passed to IsReady and Show when no particular
        // placement is meant.
        if (zone == string.Empty)
        {
            zone = null;
        }

        var options = new ShowOptions
        {
            resultCallback = AdCallbackhandler
        };

        if (Advertisement.IsReady(zone))
        {
            Advertisement.Show(zone, options);
            StartCoroutine(WaitForAd());
        }
    }

    /// <summary>
    /// Only logs the outcome; no game state changes here.
    /// </summary>
    void AdCallbackhandler(ShowResult result)
    {
        switch (result)
        {
            case ShowResult.Finished:
                Debug.Log("Ad Finished. Rewarding player...");
                break;
            case ShowResult.Skipped:
                Debug.Log("Ad skipped. Son, I am dissapointed in you");
                break;
            case ShowResult.Failed:
                Debug.Log("I swear this has never happened to me before");
                break;
        }

    }

    /// <summary>
    /// Freezes the game while a Unity ad plays and restores the previous scale afterwards, which
    /// keeps a paused game paused.
    /// </summary>
    IEnumerator WaitForAd()
    {
        float currentTimeScale = Time.timeScale;
        Time.timeScale = 0f;

        // Skips one frame before isShowing is polled; yield null is not scaled, so the loop keeps
        // running at timeScale 0.
        yield return null;

        while (Advertisement.isShowing)
            yield return null;

        Time.timeScale = currentTimeScale;
    }

    
    // Returns an ad request.
    private AdRequest CreateAdRequest()
    {
        return new AdRequest.Builder().Build();
    }
    /// <summary>
    /// Destroys any earlier interstitial before replacing it; the handlers wired here only print.
    /// </summary>
    private void RequestInterstitial()
    {
        string adUnitId = "YOUR_INTERSTITIAL_AD_UNIT_ID";

        // Clean up interstitial ad before creating a new one.
        if (this.interstitial != null)
        {
            this.interstitial.Destroy();
        }

        // Create an interstitial.
        this.interstitial = new InterstitialAd(adUnitId);

        // Register for ad events.
        this.interstitial.OnAdLoaded += this.HandleInterstitialLoaded;
        this.interstitial.OnAdFailedToLoad += this.HandleInterstitialFailedToLoad;
        this.interstitial.OnAdOpening += this.HandleInterstitialOpened;
        this.interstitial.OnAdClosed += this.HandleInterstitialClosed;
        this.interstitial.OnAdLeavingApplication += this.HandleInterstitialLeftApplication;

        // Load an interstitial ad.
         this.interstitial.LoadAd( CreateAdRequest());
    }

    /// <summary>
    /// This and the other interstitial handlers only log; none of them reloads the ad.
    /// </summary>
    public void HandleInterstitialLoaded(object sender, EventArgs args)
    {
        print("HandleInterstitialLoaded event received");
       
    }

    public void HandleInterstitialFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        print("HandleInterstitialFailedToLoad event received with message: "
                            + args.Message);
     
    }

    public void HandleInterstitialOpened(object sender, EventArgs args)
    {
        print("HandleInterstitialOpened event received");
        
    }

    public void HandleInterstitialClosed(object sender, EventArgs args)
    {
        print("HandleInterstitialClosed event received");

        
    }

    public void HandleInterstitialLeftApplication(object sender, EventArgs args)
    {
        print("HandleInterstitialLeftApplication event received");
        
    }

    /// <summary>
    /// Builds a bottom-anchored smart banner, destroying any previous one first; the OnDestroy of
    /// this class disposes of it.
    /// </summary>
    private void RequestBanner()
    {

        string adUnitId = "YOUR_BANNER_AD_UNIT_ID";

        // Clean up banner before reusing
        if (bannerView != null)
        {
            bannerView.Destroy();
        }

        // Create a smart banner at the bottom of the screen.
        bannerView = new BannerView(adUnitId, AdSize.SmartBanner, AdPosition.Bottom);

        // Register for ad events.
        bannerView.OnAdLoaded += this.HandleAdLoaded;
        bannerView.OnAdFailedToLoad += this.HandleAdFailedToLoad;
        bannerView.OnAdOpening += this.HandleAdOpened;
        bannerView.OnAdClosed += this.HandleAdClosed;
        bannerView.OnAdLeavingApplication += this.HandleAdLeftApplication;

        // Load a banner ad.
        this.bannerView.LoadAd( CreateAdRequest());
    }

    public void HandleAdLoaded(object sender, EventArgs args)
    {
        print("HandleAdLoaded event received");
    }

    public void HandleAdFailedToLoad(object sender, AdFailedToLoadEventArgs args)
    {
        print("HandleFailedToReceiveAd event received with message: "
                            + args.Message);
    }

    public void HandleAdOpened(object sender, EventArgs args)
    {
        print("HandleAdOpened event received");
    }

    public void HandleAdClosed(object sender, EventArgs args)
    {
        print("HandleAdClosed event received");
    }

    public void HandleAdLeftApplication(object sender, EventArgs args)
    {
        print("HandleAdLeftApplication event received");
    }
}
