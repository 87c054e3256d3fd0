/*
 * Shows the level-select menu: Start unlocks the buttons for levels 2 to 15 whose unlockLevelN key
 * GameController has set, while level 1 has no lock to remove. Each level button starts
 * loadSceneProcessing with its build index, which loads the scene in the background and shows a
 * loading percentage. The other methods show or hide the exit query and how-to-play panels, or
 * quit.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class MainMenuController : MonoBehaviour {

    public Image queryImage, howToPlayImg, lkImg2, lkImg3, lkImg4, lkImg5, lkImg6, lkImg7, lkImg8;
    public Image lkImg9, lkImg10, lkImg11, lkImg12, lkImg13, lkImg14, lkImg15, loadingImage;
    public Button btn2, btn3, btn4, btn5, btn6, btn7, btn8;
    public Button btn9, btn10, btn11, btn12, btn13, btn14, btn15;
    public Text loadingText;

    AsyncOperation ao;


    void Start () {
        // Exact match on "unlock": a missing key or any other value leaves the lock image and the
        // disabled button as placed in the scene.
        if (PlayerPrefs.GetString("unlockLevel2") == "unlock")
        {
            lkImg2.gameObject.SetActive(false);
            btn2.interactable = true;
        }
        if (PlayerPrefs.GetString("unlockLevel3") == "unlock")
        {
            lkImg3.gameObject.SetActive(false);
            btn3.interactable = true;
        }
        if (PlayerPrefs.GetString("unlockLevel4") == "unlock")
        {
            lkImg4.gameObject.SetActive(false);
            btn4.interactable = true;
        }
        if (PlayerPrefs.GetString("unlockLevel5") == "unlock")
        {
            lkImg5.gameObject.SetActive(false);
            btn5.interactable = true;
        }
        if (PlayerPrefs.GetString("unlockLevel6") == "unlock")
        {
            lkImg6.gameObject.SetActive(false);
            btn6.interactable = true;
        }
        if (PlayerPrefs.GetString("unlockLevel7") == "unlock")
        {
            lkImg7.gameObject.SetActive(false);
            btn7.interactable = true;
        }
        if (PlayerPrefs.GetString("unlockLevel8") == "unlock")
        {
            lkImg8.gameObject.SetActive(false);
            btn8.interactable = true;
        }
        if (PlayerPrefs.GetString("unlockLevel9") == "unlock")
        {
            lkImg9.gameObject.SetActive(false);
            btn9.interactable = true;
        }
        if (PlayerPrefs.GetString("unlockLevel10") == "unlock")
        {
            lkImg10.gameObject.SetActive(false);
            btn10.interactable = true;
        }
        if (PlayerPrefs.GetString("unlockLevel11") == "unlock")
        {
            lkImg11.gameObject.SetActive(false);
            btn11.interactable = true;
        }
        if (PlayerPrefs.GetString("unlockLevel12") == "unlock")
        {
            lkImg12.gameObject.SetActive(false);
            btn12.interactable = true;
        }
        if (PlayerPrefs.GetString("unlockLevel13") == "unlock")
        {
            lkImg13.gameObject.SetActive(false);
            btn13.interactable = true;
        }
        if (PlayerPrefs.GetString("unlockLevel14") == "unlock")
        {
            lkImg14.gameObject.SetActive(false);
            btn14.interactable = true;
        }
        if (PlayerPrefs.GetString("unlockLevel15") == "unlock")
        {
            lkImg15.gameObject.SetActive(false);
            btn15.interactable = true;
        }
    }

	void Update () {
		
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
        Application.Quit();
    }
    public void howToPlayImgLoad()
    {
        howToPlayImg.gameObject.SetActive(true);
    }
    public void howToPlayImgLoadCancel()
    {
        howToPlayImg.gameObject.SetActive(false);
    }
   /// <summary>
   /// Each handler passes the level number, which equals its build index, so loadLevel01 loads
   /// scene 1.
   /// </summary>
   public void loadLevel01()
    {
        StartCoroutine(loadSceneProcessing(1));
    }
    public void loadLevel02()
    {
        StartCoroutine(loadSceneProcessing(2));
    }
    public void loadLevel03()
    {
        StartCoroutine(loadSceneProcessing(3));
    }
    public void loadLevel04()
    {
        StartCoroutine(loadSceneProcessing(4));
    }
    public void loadLevel05()
    {
        StartCoroutine(loadSceneProcessing(5));
    }
    public void loadLevel06()
    {
        StartCoroutine(loadSceneProcessing(6));
    }
    public void loadLevel07()
    {
        StartCoroutine(loadSceneProcessing(7));
    }
    public void loadLevel08()
    {
        StartCoroutine(loadSceneProcessing(8));
    }
    public void loadLevel09()
    {
        StartCoroutine(loadSceneProcessing(9));
    }
    public void loadLevel10()
    {
        StartCoroutine(loadSceneProcessing(10));
    }
    public void loadLevel11()
    {
        StartCoroutine(loadSceneProcessing(11));
    }
    public void loadLevel12()
    {
        StartCoroutine(loadSceneProcessing(12));
    }
    public void loadLevel13()
    {
        StartCoroutine(loadSceneProcessing(13));
    }
    public void loadLevel14()
    {
        StartCoroutine(loadSceneProcessing(14));
    }
    public void loadLevel15()
    {
        StartCoroutine(loadSceneProcessing(15));
    }

    /// <summary>
    /// Holding allowSceneActivation false stops loading at progress 0.9 until the loop lets it
    /// finish.
    /// </summary>
    IEnumerator loadSceneProcessing(int sceneNumber)
    {
        ao = SceneManager.LoadSceneAsync(sceneNumber);
        loadingImage.gameObject.SetActive(true);
        ao.allowSceneActivation = false;
        while (!ao.isDone)
        {
            // Maps progress 0 to 0.9 onto 10 to 100: progress 0.45 shows "Loading 55%".
            float processedValue = (ao.progress + .1f) * 100;   // progress range: 0 - .9
            loadingText.text = "Loading " + (int)processedValue + "%";          // percentage calc
            if (ao.progress == 0.9f)
            {
                // At 0.9 the bar reads 100%, and allowing activation lets isDone become true and
                // the new scene replace this one.
                ao.allowSceneActivation = true;                                 // .9 = 100%
            }
            yield return null;
        }
        Debug.Log("third click");

    }
}
