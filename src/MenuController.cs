/*
 * Runs every menu screen from one object that persists across scene loads. It switches screens by
 * hiding all of its direct children and re-showing the few that are needed, loads the MainMenu,
 * LevelEditor and Tutorial scenes, and pauses play through Time.timeScale. Level unlocking spends
 * keys counted in DataController, and keys come from a store purchase reported by Purchaser, an
 * hourly reward video or the ad removal purchase. Other scripts reach it through the static menu
 * field, and Escape is routed through BackButtonEvent.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using System;
using UnityEngine.Advertisements;

// All of the core game play menu management
public class MenuController : MonoBehaviour
{
    /// <summary>
    /// Inspector-wired scene objects. DisableAll only reaches those that are direct children of
    /// this object's transform, and each Go method re-shows the ones its screen needs.
    /// </summary>
    public GameObject backButton, mainMenu, menuBall, levelMenu, settingsMenu, pauseButton, restartButton, clearDataButton, keys;
    public GameObject unlockPanel, purchasePanel, selectLevelButton, playTutorialButton, signInInfo;
    public GameObject ratingPanel;
    public GameObject tailSelector;
    public GameObject whatsNewButton, whatsNewPanel;
    public Text loginStatus, testText, scoreText, keyTimerText;
    /// <summary>
    /// Single shared instance set in Awake; Purchaser and SettingsController reach the menu through
    /// it.
    /// </summary>
    public static MenuController menu;
    /// <summary>
    /// Set by LoadLevel just before the LevelEditor scene loads, and kept on the persistent
    /// instance so it survives the load.
    /// </summary>
    public int levelNumber = 1;
    public PlayerController.TailType currentTailType = PlayerController.TailType.Default;
    /// <summary>
    /// Flipped by SettingsController, which only allows it once every level is unlocked.
    /// </summary>
    public bool sandboxMode = false;
    /// <summary>
    /// Each flag lets only one copy of its coroutine run at a time, and each coroutine clears its
    /// own flag when it ends.
    /// </summary>
    private bool flashNewRunning = false;
    private bool keyCoroutineIsRunning = false;

    private void Awake()
    {
        // The first instance keeps itself and the EventSystem alive across scene loads. Any copy
        // created when a scene containing this object loads again destroys itself, so menu always
        // points at the original.
        if (menu == null)
        {
            DontDestroyOnLoad(gameObject);
            menu = this;
            DontDestroyOnLoad(GameObject.Find("EventSystem"));
        }
        else if (menu != this)
        {
            Destroy(gameObject);
        }
    }

    private void Start()
    {
        // Fix for different hd aspect ratios on android devices
        int defaultThreshold = EventSystem.current.pixelDragThreshold;
        // Scales the drag threshold by dpi against a 160 dpi baseline so a tap on a dense screen
        // isn't read as a drag. For example, a default of 10 on a 480 dpi screen gives 10 * 480 /
        // 160 = 30. Mathf.Max keeps the default at or below 160 dpi, including when Screen.dpi
        // reports 0.
        EventSystem.current.pixelDragThreshold = Mathf.Max(defaultThreshold, (int)(defaultThreshold * Screen.dpi / 160f));

        // If tutorial has not been completed yet, activate tutorial level
        if (!DataController.controller.CheckForTutorialComplete())
        {
            // Until the tutorial is complete, the tutorial button replaces the level select entry
            // point.
            Hide(selectLevelButton);
            Show(playTutorialButton);
        }

        // Purchaser.Start also calls this; InitializePurchasing returns at once when the store has
        // already reported initialization.
        Purchaser p = purchasePanel.GetComponent<Purchaser>();
        if (p != null)
        {
            p.InitializePurchasing();
        }
    }

    public void FlashNewButton()
    {
        // Ignored while a flash is running, since two coroutines would fight over the button
        // colour.
        if (!flashNewRunning)
        {
            StartCoroutine(DoFlashNewButton());
        }
    }

    private IEnumerator DoFlashNewButton()
    {
        flashNewRunning = true;
        yield return null;

        // If player hasn't seen New, make What's New button flash
        Debug.Log("New" + DataController.controller.hasSeenNew);
        if (!DataController.controller.hasSeenNew)
        {
            yield return null;
            // The flash lasts 8 seconds of scaled game time.
            float endTime = Time.time + 8;

            Image whatsNewImage = whatsNewButton.GetComponent<Image>();
            Color c = whatsNewImage.color;
            float initialVal = c.b;
            float currentVal = initialVal;

            yield return null;
            while (Time.time < endTime)
            {
                // PingPong sweeps 0 to 0.2 and back as Time.time / 5 advances, so one
                // dark-and-back cycle takes 2 seconds and the level stays between initialVal - 0.2
                // and initialVal.
                currentVal = initialVal - Mathf.PingPong(Time.time / 5, 0.2f);
                // Setting red, green and blue to one value turns the button grey rather than
                // tinting it.
                c.r = c.b = c.g = currentVal;
                whatsNewImage.color = c;
                yield return null;
            }
            // Brightens from wherever the oscillation stopped by a fixed per-frame step that is
            // proportional to the remaining gap. For example, initialVal 1, currentVal 0.9 and a
            // 0.016 s frame give a step of 0.0016.
            float step = (initialVal - currentVal) * Time.deltaTime;
            Debug.Log("STEP: " + step);
            // Climbs until blue passes 0.99; the lines after the loop then snap all three channels
            // back to the original value.
            while (c.b < 0.99f)
            {
                c.r = c.b = c.g = c.b + step;
                whatsNewImage.color = c;
                Debug.Log(c.b);
                yield return null;
            }

            Debug.Log("done");
            c.r = c.b = c.g = initialVal;
            whatsNewImage.color = c;
        }
        flashNewRunning = false;
    }
    // Turns off user interface
    public void DisableAll()
    {
        // Only direct children are hidden; anything nested deeper keeps its own active flag and
        // reappears with its parent.
        for (int i = 0; i < transform.childCount; i++)
        {
            Hide(transform.GetChild(i).gameObject);
        }
    }

    // Turns off main menu and activates level select
    public void GoToLevelMenu()
    {
        DisableAll();
        Show(levelMenu);
        Show(backButton);
        Show(keys);
            // Both coroutines do their work one frame later, after the level menu and key display
            // shown above are active.
            StartCoroutine(RemoveLockImages());
            StartCoroutine(ShowKeyCount());
    }

    public IEnumerator ShowKeyCount()
    {
        yield return null;
        // The count label is expected to be the second child of keys.
        GameObject keyObject = keys.transform.GetChild(1).gameObject;
        Text keyCount = keyObject.GetComponent<Text>();
        keyCount.text = DataController.controller.keyCount.ToString();
    }

    public IEnumerator RemoveLockImages()
    {
        yield return null;
        levelMenu.GetComponent<LevelMenuController>().FindAndRemoveLocks(levelMenu.transform);
    }

    // Turns off level select (interfaces) and activates the main menu
    public void GoToMainMenu()
    {
        // Clears any pause first. SetMenuActive waits with WaitForSeconds, which counts scaled
        // time and would never finish while timeScale is 0.
        Time.timeScale = 1;
        DisableAll();
        // If its not already the main menu, then go to it
        if (SceneManager.GetActiveScene().name != "MainMenu")
        {
            // The scene switch takes effect after this frame. This object survives it, so the
            // coroutine started next keeps running in the new scene.
            SceneManager.LoadScene("MainMenu");
            StartCoroutine(SetMenuActive());
        }
        // Else just turn it on
        else
        {
            Show(mainMenu);
            if (menuBall != null)
            {
                Show(menuBall);
            }
            // Sign-in with the games service starts every time the main menu is shown.
            GPGSController.controller.DoAuth();
        }
    }

    // Wait until scene is loaded (0.3 seconds) and then set main menu to active
    public IEnumerator SetMenuActive()
    {
        // Waits a fixed 0.3 seconds rather than for a load event. On this path the level select
        // button always replaces the tutorial button, whatever the tutorial state.
        yield return new WaitForSeconds(0.3f);
        Show(mainMenu);
        GPGSController.controller.DoAuth();
        Hide(playTutorialButton);
        Show(selectLevelButton);
        if (menuBall != null)
        {
            Show(menuBall);
        }
    }

    // Turns off main menu and activates settings menu
    public void GoToSettingsMenu()
    {
        DisableAll();
        Show(settingsMenu);
        Show(backButton);
    }

    // Pause game or unpause game
    public void TogglePause()
    {
        // Pause game
        Time.timeScale = Time.timeScale == 0 ? 1 : 0;

        // Toggle active for back and restart buttons
        backButton.SetActive(Time.timeScale == 0 ? true : false);
        restartButton.SetActive(Time.timeScale == 0 ? true : false);

        // The toggle above turns any non-zero timeScale into 0, so this branch runs on pause. It
        // switches off player selection and the camera controller and hands the camera to
        // LevelViewerController, recording position and field of view so ReturnCamera can restore
        // them on resume.
        if (Time.timeScale == 0)
        {
            // Looked up by tag each time because the GameController belongs to the level scene,
            // not to this persistent object.
            GameObject player = GameObject.FindGameObjectWithTag("GameController").GetComponent<GameController>().player;
            if (player != null)
            {
                player.GetComponent<Selector>().enabled = false;
            }
            Camera camera = Camera.main;
            camera.GetComponent<CameraController>().enabled = false;
            LevelViewerController levelView = camera.GetComponent<LevelViewerController>();
            levelView.allowLevelView = true;
            levelView.viewOnPause = camera.transform.position;
            levelView.fieldOfViewOnPause = camera.fieldOfView;
        }
        else if (Time.timeScale == 1)
        {
            Camera camera = Camera.main;
            LevelViewerController levelView = camera.GetComponent<LevelViewerController>();
            levelView.ReturnCamera();
        }
    }

    // Loads the level editor scene for an unlocked level, otherwise offers to unlock or buy keys
    public void LoadLevel(int level)
    {
        // An unlocked level loads LevelEditor with only the pause button shown. A locked one opens
        // the unlock panel when at least one key is held, and the purchase panel otherwise.
        if (!DataController.controller.LevelLocked(level))
            {
            levelNumber = level;
                DisableAll();
                pauseButton.SetActive(true);
                SceneManager.LoadScene("LevelEditor");
            }
        else
        {
            if (DataController.controller.keyCount > 0)
            {
                ShowUnlockPanel(level);
            }
            else
            {
                ShowPurchasePanel();
            }
        }
    }

    // Restarts a level
    public void RestartLevel()
    {
        // Finds the controller by object name, unlike TogglePause, which uses a tag. Meant for the
        // pause menu: with timeScale at 0, the TogglePause that follows resumes play and returns
        // the camera.
        GameObject.Find("GameController").GetComponent<GameController>().Restart();
        TogglePause();
    }

    // Loads tutorial
    public void PlayTutorial()
    {
        // Set tutorial complete to true
        DataController.controller.tutorialComplete = true;
        // Saved before the scene loads, so leaving the tutorial early still counts as complete.
        DataController.controller.Save();

        DisableAll();

        SceneManager.LoadScene("Tutorial");
    }
    // unlock opens panel
    public void ShowUnlockPanel(int level)
    {
        Show(unlockPanel);
        // The confirm toggle is reset so the player must confirm again. The level number is
        // written into the panel text for UnlockWithKey to read back.
        unlockPanel.transform.Find("ToggleConfirm").GetComponent<Toggle>().isOn = false;
        unlockPanel.transform.Find("LevelNumber").GetComponent<Text>().text = level.ToString();
    }

    // If toggle is enabled, show unlock  button, if not, hides it
    public void ToggleConfirmUnlock()
    {
        if (unlockPanel.transform.Find("ToggleConfirm").GetComponent<Toggle>().isOn)
        {
            Show(unlockPanel.transform.Find("UnlockButton").gameObject);
        }
        else
        {
            Hide(unlockPanel.transform.Find("UnlockButton").gameObject);
        }
    }
    // unlock using a key, subtracts one from key count add the current level to unlock
    // gets called from unlock panel
    public void UnlockWithKey()
    {
        // Reads back the level that ShowUnlockPanel wrote; int.Parse throws if that text is not a
        // number.
        int level = int.Parse(unlockPanel.transform.Find("LevelNumber").GetComponent<Text>().text);
        DataController.controller.unlockedLevels.Add((int)level);
        // Not checked here, because LoadLevel only opens this panel when keyCount is above 0.
        DataController.controller.keyCount--;
        DataController.controller.Save();
        AnalysisController.instance.UpdateData(Analyze.UsedKey, true);
        RemoveLockImages();
        // Reopening the level menu reruns lock removal and refreshes the key count label.
        GoToLevelMenu();
    }

    // Show purchase panel for keys (From Unity Store)
    public void ShowPurchasePanel()
    {
        Show(purchasePanel);
        purchasePanel.transform.Find("ToggleConfirm").GetComponent<Toggle>().isOn = false;
    }

    // If toggle is enabled, show purchase keys button, if not, hides it
    public void ToggleConfirmPurchase()
    {
        if (purchasePanel.transform.Find("ToggleConfirm").GetComponent<Toggle>().isOn)
        {
            Show(purchasePanel.transform.Find("PurchaseButton").gameObject);
        }
        else
        {
            Hide(purchasePanel.transform.Find("PurchaseButton").gameObject);
        }
    }
    // Buy keys with real money, add three keys
    public void DoPurchase()
    {
        // Reached from Purchaser.ProcessPurchase once the key pack purchase completes.
        DataController.controller.keyCount += 3;
        DataController.controller.Save();
        RemoveLockImages();
        GoToLevelMenu();
    }

    // Buy annoying ad removal, add three keys and unlock all tails
    public void DoPurchaseRemoveAds()
    {
        DataController.controller.hasRemovedAds = true;
        // Tail pages run from 1 to totalPages inclusive. The Contains check keeps each page listed
        // once if this runs again.
        for (int i = 1; i <= TailSelectorController.totalPages; i++)
        {
            if (!DataController.controller.unlockedTails.Contains(i))
            {
                DataController.controller.unlockedTails.Add(i);
            }
        }
        DataController.controller.keyCount += 3;
        // The key label is refreshed directly because the level menu is not reopened here.
        GameObject keyObject = keys.transform.GetChild(1).gameObject;
        Text keyCount = keyObject.GetComponent<Text>();
        keyCount.text = DataController.controller.keyCount.ToString();
        DataController.controller.Save();
        tailSelector.GetComponent<TailSelectorController>().lockImg.SetActive(false);
    }

    // Called from key button, adds a key after an hour
    public void GetAnotherKey()
    {
        // The last key time is stored as DateTime ticks. The next key is due one hour later,
        // measured against local time.
        DateTime lastTimeGotKey = new DateTime(DataController.controller.lastTimeGotKey);
        DateTime nextAvailableKey = lastTimeGotKey.AddHours(1);
        TimeSpan ts = nextAvailableKey - DateTime.Now;

        // Once the hour has passed, the key is offered through a reward video, and only when ads
        // are supported and initialized; otherwise the tap does nothing.
        if (ts.Ticks <= 0)
        {
            if (Advertisement.isSupported && Advertisement.isInitialized)
            {
                AdController.instance.ShowRewardVideoForKey();
            }
        }
        else if (!keyCoroutineIsRunning)
        {
            keyCoroutineIsRunning = true;
            // ts.Minutes is the minutes part of the remaining span, so 12 minutes 40 seconds left
            // shows 12.
            StartCoroutine(DoChangeKeyButtonText(ts.Minutes));
        }
    }

    // Temporarily changes key button text to display minutes left until another key
    private IEnumerator DoChangeKeyButtonText(int timeLeft)
    {
        yield return null;
        keyTimerText.text = "No. Wait " + timeLeft + (timeLeft == 1 ? " minute" : " minutes");
        // The wait message stays for one second of scaled time, then the default label returns.
        yield return new WaitForSeconds(1);

        keyTimerText.text = "I can haz key?";
        keyCoroutineIsRunning = false;
    }

    // Clear all game play data
    public void ClearData()
    {
        DataController.controller.ClearData();
    }

    // Turns on a game object
    public void Show(GameObject obj)
    {
        obj.SetActive(true);
    }

    // Shuts off a game object
    public void Hide(GameObject obj)
    {
        obj.SetActive(false);
    }

    public void KeyCheat()
    {
        // Not saved here; it is only kept for the session unless a later Save writes it.
        DataController.controller.keyCount++;
        GoToLevelMenu();
    }

    public void ShowRatingPanel()
    {
        StartCoroutine(DoShowRatingPanel());
    }

    private IEnumerator DoShowRatingPanel()
    {
        // The rating panel appears one second of scaled time after the request.
        yield return new WaitForSeconds(1f);
        Show(ratingPanel);
    }

    public void Rate()
    {
        // Each answer hides the panel and records its own Analyze value through
        // AnalysisController.
        Hide(ratingPanel);
        Application.OpenURL("https://play.google.com/store/apps/details?id=com.example.sampleapp");
        AnalysisController.instance.UpdateData(Analyze.YesReview, true);
    }

    public void DontRate()
    {
        Hide(ratingPanel);
        AnalysisController.instance.UpdateData(Analyze.NoReview, true);
    }

    public void ShowMoreGames()
    {
        Application.OpenURL("https://play.google.com/store/apps/details?id=com.example.sampleapp.othergame");
        AnalysisController.instance.UpdateData(Analyze.LaterReview, true);
    }

    public void ShowWhatsNewPanel()
    {
        // The first view is saved, which also stops FlashNewButton from flashing on later runs;
        // later views skip the Save.
        whatsNewPanel.SetActive(true);
        if (!DataController.controller.hasSeenNew)
        {
            DataController.controller.hasSeenNew = true;
            DataController.controller.Save();
        }
    }

    public void WhatsNewReview()
    {
        Hide(whatsNewPanel);
        Application.OpenURL("https://play.google.com/store/apps/details?id=com.example.sampleapp");
        AnalysisController.instance.UpdateData(Analyze.YesReview, true);
        DataController.controller.hasAskedToRate = true;
    }

    // ************************************************ ACHIEVEMENTS & LEADERBOARD TEST ************************************************ //
    public void SetTestText(string text)
    {
        testText.text = text;
    }

    public void SetScoreText(string score)
    {
        scoreText.text = "Incremented score to: " + score + "\n Ready to post score.";
    }

    public void PostScore()
    {
        // Like the other buttons in this section, this only forwards to GPGSController or
        // DataController and changes no menu state.
        GPGSController.controller.PostScore();
    }

    public void LoadScores()
    {
        GPGSController.controller.LoadScores();
    }

    public void DisplayScores()
    {
        GPGSController.controller.LoadUsersAndDisplayTest(GPGSController.controller.lb);
    }

    public void CustomLoadScores()
    {
        GPGSController.controller.CustomLoadScores("LEADERBOARD_ID_PLACEHOLDER");
    }

    public void CustomShowScores()
    {
        GPGSController.controller.CustomShowScores(GPGSController.controller.scoreData);
    }

    public void SaveData()
    {
        DataController.controller.SaveButton();
    }

    public void LoadData()
    {
        DataController.controller.LoadButton();
    }

    // ************************************************ STAND ALONE CONTROLS (ESCAPE) ************************************************ //
    public void BackButtonEvent()
    {
        // In LevelEditor, back first closes the leaderboard, leaves for the main menu from the
        // in-game panel or while paused, and otherwise pauses.
        if (SceneManager.GetActiveScene().name == "LevelEditor")
        {
            GameObject inGameMenu = GameObject.FindGameObjectWithTag("InGameMenu");
            // Without an object tagged InGameMenu, back does nothing in this scene.
            if (inGameMenu != null)
            {
                InGameMenuController inGameButtons = inGameMenu.GetComponent<InGameMenuController>();
                if (inGameButtons.leaderboardPanel.activeSelf)
                {
                    inGameButtons.HideLeaderboardPanel();
                }
                else if (inGameButtons.panel.activeSelf)
                {
                    GoToMainMenu();
                }
                else if (Time.timeScale == 0)
                {
                    GoToMainMenu();
                }
                else
                {
                    TogglePause();
                }
            }
        }
        else if (SceneManager.GetActiveScene().name == "MainMenu")
        {
            // On the main menu screen itself, back quits; from settings or level select it returns
            // to the main menu.
            if (menu.mainMenu.activeSelf)
            {
                Application.Quit();
            }
            else
            {
                GoToMainMenu();
            }
        }
        else
        {
            // Any other scene, such as Tutorial, returns to the main menu.
            GoToMainMenu();
        }
    }
    // Handle Escape
    private void Update()
    {
        // Unity reports the Android back button as KeyCode.Escape. GetKeyUp fires once per
        // release, so holding the key doesn't repeat.
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            BackButtonEvent();
        }
    }
}
