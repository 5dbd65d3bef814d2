/*
 * Drives the in-game menu panel that appears after a level: it fills the achievement rows,
 * animates the panel open after a win, counts the completion time up on screen, and fetches or
 * posts leaderboard scores through GPGSController. Start finds the GameController by tag, and most
 * actions read it, so they depend on Start having run. The time count-up coroutine is kept in
 * lastCoroutine so that leaving the panel through NextLevel, ReplayLevel or MainMenu can stop it.
 * Each leaderboard coroutine starts a request on GPGSController, waits frame by frame until one of
 * its result flags turns true, shows the outcome, then clears those flags for the next request.
 */
using GooglePlayGames.BasicApi;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class InGameMenuController : MonoBehaviour
{
    /// <summary>
    /// Mirrors alwaysShowLeaderboardsToggle; when false, a successfully posted score does not open
    /// the leaderboard panel.
    /// </summary>
    public bool alwaysShowLeaderboards = true;

    public GameObject achievementsPanel;
    public GameObject panel;
    private GameController gameController;
    public Sprite checkGreen;
    public Sprite xRed;

    public Text levelNumberText;
    public Text levelTimeText;
    public Text bestTimeText;

    public GameObject leaderboardPanel;
    public Text titleText;
    public Text ranksText;
    public Text namesText;
    public Text scoresText;
    public Toggle alwaysShowLeaderboardsToggle;
    public TailSelectorController tailSelectorController;

    /// <summary>
    /// Set by LevelController.CheckForNewBestTime; DoTimerAnimation consumes it to show the new
    /// best time, then clears it.
    /// </summary>
    public bool bestTimeBeat;

    public GameObject askForFiveStarsPanel;
    public GameObject tutorialPanel;

    private void Awake()
    {
    }

    private void Start()
    {
        // If no object carries the tag, gameController stays null, and the menu actions below all
        // read it.
        GameObject gameControllerObj = GameObject.FindGameObjectWithTag("GameController");
        if (gameControllerObj != null)
        {
            gameController = gameControllerObj.GetComponent<GameController>();
        }
    }

    public void ToggleAlwaysShowLeaderboards()
    {
        alwaysShowLeaderboards = alwaysShowLeaderboardsToggle.isOn;
        Debug.Log(alwaysShowLeaderboards);
    }

    /// <summary>
    /// Finds the row named "A" plus the number under achievementsPanel (number 2 finds "A2"). The
    /// row's first child must hold a Text and its second child an Image. Only the exact string
    /// "true" shows checkGreen; any other status shows xRed.
    /// </summary>
    public void SetAchievementText(int number, string status, string description)
    {
        Transform transform = achievementsPanel.transform.Find("A" + number);
        Text descriptionText = transform.GetChild(0).GetComponent<Text>();
        Image image = transform.GetChild(1).GetComponent<Image>();

        descriptionText.text = description;
        image.enabled = true;
        image.sprite = status == "true" ? checkGreen : xRed;
    }

    /// <summary>
    /// Blanks row i and hides its icon. LevelController uses this for the rows a level does not
    /// fill.
    /// </summary>
    public void CreateAchievementPlaceHolder(int i)
    {
        achievementsPanel.transform.Find("A" + i).GetChild(0).GetComponent<Text>().text = string.Empty;
        achievementsPanel.transform.Find("A" + i).GetChild(1).GetComponent<Image>().enabled = false;
    }

    /// <summary>
    /// Changes only the icon of the achievement's row and leaves its description as set by
    /// SetAchievementText.
    /// </summary>
    public void UpdateStatus(Achievement achievement)
    {
        Transform transform = achievementsPanel.transform.Find("A" + achievement.index);
        Image obj = transform.GetChild(1).GetComponent<Image>();
        obj.enabled = true;
        obj.sprite = achievement.status == "true" ? checkGreen : xRed;
    }

    /// <summary>
    /// Acts on direct children of this object only; their own children keep their active flag but
    /// go hidden with them.
    /// </summary>
    public void DisableAll()
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            Hide(transform.GetChild(i).gameObject);
        }
    }

    public void EnableAll()
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            Show(transform.GetChild(i).gameObject);
        }
    }

    public void Show(GameObject obj)
    {
        obj.SetActive(true);
    }

    public void Hide(GameObject obj)
    {
        obj.SetActive(false);
    }

    public void NextLevel()
    {
        DisableAll();
        // An ad is shown when the level number is positive and odd (1, 3, 5 ...), tested before
        // gameController.NextLevel is called.
        if (gameController.currentLevelNumber > 0 && gameController.currentLevelNumber % 2 == 1)
        {
            AdController.instance.ShowAd();
        }
        gameController.NextLevel();
        // Stops a count-up still in progress, so it no longer writes the time text or opens the
        // rating panel after the player has moved on.
        if (lastCoroutine != null)
            StopCoroutine(lastCoroutine);
    }

    public void ReplayLevel()
    {
        SetLevelTimeText(0);
        if (lastCoroutine != null)
            StopCoroutine(lastCoroutine);
        DisableAll();
        // The level number is stepped back one before NextLevel, so replay goes through the same
        // path that advancing uses.
        gameController.currentLevelNumber--;
        gameController.NextLevel();
    }

    public void MainMenu()
    {
        if (lastCoroutine != null)
            StopCoroutine(lastCoroutine);
        DisableAll();
        MenuController.menu.GoToMainMenu();
        // Keeps the main-menu tail selector on the page of the tail currently in use.
        MenuController.menu.tailSelector.GetComponent<TailSelectorController>().SetPage(gameController.currentTailType);
    }

    public void DoWinAction()
    {
        StartCoroutine(WinAction());
    }

    /// <summary>
    /// Pops the panel open: it shrinks the panel to 1% of its scale, enables the children one frame
    /// later, then multiplies the scale by (1 + 8 × deltaTime) each frame until x reaches 1.15, and
    /// finally snaps it to exactly one. At 60 fps the factor is about 1.133, so growing from 0.01
    /// to 1.15 takes about 38 frames (roughly 0.6 s). The overshoot past 1 and the snap back give a
    /// small bounce. The time count-up starts only after this.
    /// </summary>
    private IEnumerator WinAction()
    {
        Vector3 scale = panel.transform.localScale;
        scale *= 0.01f;
        panel.transform.localScale = scale;
        tailSelectorController.SetPage(gameController.currentTailType);
        tailSelectorController.SetTailType((int)gameController.currentTailType);
        yield return null;
        EnableAll();
        // When the level number is one past totalLevels, the NextLevel button is hidden.
        if (gameController.currentLevelNumber == GameController.totalLevels + 1)
        {
            panel.transform.Find("NextLevel").gameObject.SetActive(false);
        }
        while (scale.x < 1.15f)
        {
            scale *= 1 + 8f * Time.deltaTime;
            panel.transform.localScale = scale;
            yield return null;
        }
        scale = Vector3.one;
        panel.transform.localScale = scale;
        // The handle is stored so that the navigation methods can stop the count-up.
        lastCoroutine = StartCoroutine(DoTimerAnimation(levelCompleteTime));
    }

    public void SetLevelNumberText(int levelNumber)
    {
        levelNumberText.text = "Level " + levelNumber;
    }

    /// <summary>
    /// Rounds to two decimals and formats with "n2", which also inserts the culture's group
    /// separator (1234.567 shows as "1,234.57" in an English culture).
    /// </summary>
    public void SetLevelTimeText(float time)
    {
        levelTimeText.text = ((float)System.Math.Round(time, 2)).ToString("n2");
    }

    /// <summary>
    /// Written by LevelController.UpdateTimer and read here and by CheckForNewBestTime.
    /// </summary>
    public float levelCompleteTime;
    private Coroutine lastCoroutine;
    /// <summary>
    /// Counts the shown time up from zero. Each frame adds deltaTime × time, so reaching 90% always
    /// takes about 0.9 s, whatever the time is. For time = 12.5 the counter grows by 12.5 units per
    /// second, passes 11.25 after 0.9 s, then jumps to exactly 12.5. A time of zero skips the loop.
    /// </summary>
    private IEnumerator DoTimerAnimation(float time)
    {
        yield return new WaitForSeconds(0.2f);
        float timerAnimation = 0;
        while (timerAnimation < 0.9f * time)
        {
            timerAnimation += Time.deltaTime * time;
            SetLevelTimeText(timerAnimation);
            yield return null;
        }
        SetLevelTimeText(time);
        yield return new WaitForSeconds(0.2f);
        // A new best time appears only after the count-up has finished.
        if (bestTimeBeat)
        {
            SetBestTimeText(time);
            bestTimeBeat = false;
        }
        // The rating prompt appears here only for a player who is not signed in, on the final
        // level, and who has not rated yet.
        if (!Social.localUser.authenticated && gameController.currentLevelNumber == GameController.totalLevels + 1 && !DataController.controller.hasRated)
        {
            yield return new WaitForSeconds(0.3f);
            Show(askForFiveStarsPanel);
        }
    }

    public void SetBestTimeText(float time)
    {
        // -1 is the value LevelController passes when no best time is stored; it shows a blank.
        if (time == -1)
        {
            bestTimeText.text = " ";
        }
        else
        {
            bestTimeText.text = ((float)System.Math.Round(time, 2)).ToString("n2");
        }
    }

    /// <summary>
    /// With no id given, it uses the leaderboardId of the LevelController on the object tagged
    /// "Level". If that is empty too, nothing is shown.
    /// </summary>
    public void ShowLeaderboard(string leaderboardId = "")
    {
        if (leaderboardId == string.Empty)
        {
            GameObject levelObj = GameObject.FindGameObjectWithTag("Level");
            LevelController levelController = levelObj.GetComponent<LevelController>();
            if (levelController.leaderboardId != string.Empty)
            {
                StartCoroutine(DoShowLeaderboard(levelController.leaderboardId, LeaderboardStart.TopScores));
            }
        }
        else {
            StartCoroutine(DoShowLeaderboard(leaderboardId, LeaderboardStart.TopScores));
        }
    }

    public void HideLeaderboardPanel()
    {
        Hide(leaderboardPanel);
        // On the final level, closing the leaderboard leads to the rating prompt unless the player
        // has already rated.
        if (gameController.currentLevelNumber == GameController.totalLevels + 1 && !DataController.controller.hasRated)
        {
            Show(askForFiveStarsPanel);
        }
    }

    public void HideAskForFiveStarsPanel()
    {
        Hide(askForFiveStarsPanel);
        // Dismissing the prompt without having rated plays a rewarded video.
        if (!DataController.controller.hasRated)
        {
            AdController.instance.ShowRewardedVideo();
        }
    }

    public void Rate()
    {
        // hasRated is saved before the store page opens, so the prompts test false from then on.
        askForFiveStarsPanel.SetActive(false);
        DataController.controller.hasRated = true;
        DataController.controller.Save();
        Application.OpenURL("https://play.google.com/store/apps/details?id=com.example.app");
    }

    public void PostScoreAndShowLeaderboard(string leaderboardId, float score)
    {
        // Scores are posted only for a signed-in player and never in sandbox mode.
        if (Social.localUser.authenticated && !gameController.sandboxMode)
        {
            StartCoroutine(DoPostScoreAndShowLeaderboard(leaderboardId, score));
        }
    }

    /// <summary>
    /// Clears all four text fields, waits a frame, then posts the score and polls GPGSController
    /// each frame. The loop has no time limit; it ends only when postSuccess, postFailure or
    /// authError turns true.
    /// </summary>
    private IEnumerator DoPostScoreAndShowLeaderboard(string leaderboardId, float score)
    {
        titleText.text = string.Empty;
        ranksText.text = string.Empty;
        namesText.text = string.Empty;
        scoresText.text = string.Empty;
        yield return null;
        titleText.text = "Posting score to leaderboard...";
        GPGSController.controller.PostToLeaderboard(leaderboardId, score);
        while (!GPGSController.controller.postSuccess && !GPGSController.controller.postFailure && !GPGSController.controller.authError)
        {
            yield return null;
        }
        if (GPGSController.controller.postSuccess)
        {
            titleText.text = "Loading leaderboard...";
            // After a successful post the board opens centred on the player, but only while
            // alwaysShowLeaderboards is true.
            if (alwaysShowLeaderboards)
                StartCoroutine(DoShowLeaderboard(leaderboardId, LeaderboardStart.PlayerCentered));
        }
        else if (GPGSController.controller.postFailure)
        {
            titleText.text = "Unable to post score";
        }
        else if (GPGSController.controller.authError)
        {
            titleText.text = "Log in to post scores!";
        }
        // All three flags are cleared so that the next request waits for its own result.
        GPGSController.controller.postSuccess = false;
        GPGSController.controller.postFailure = false;
        GPGSController.controller.authError = false;
    }

    /// <summary>
    /// Shows the panel, asks GPGSController to load scores, waits for loadSuccess, loadFailure or
    /// authError, and reports the result. The text is fetched in a separate step, and the flags are
    /// cleared at the end.
    /// </summary>
    private IEnumerator DoShowLeaderboard(string leaderboardId, LeaderboardStart startType)
    {
        titleText.text = string.Empty;
        yield return null;
        Show(leaderboardPanel);
        titleText.text = "Loading leaderboard...";
        GPGSController.controller.LoadScoresFromLeaderboard(leaderboardId, startType);
        while (!GPGSController.controller.loadSuccess && !GPGSController.controller.loadFailure && !GPGSController.controller.authError)
        {
            yield return null;
        }
        if (GPGSController.controller.loadSuccess)
        {
            StartCoroutine(DoGetLeaderboardText());
        }
        else if (GPGSController.controller.loadFailure)
        {
            titleText.text = "Unable to load leaderboard";
        }
        else if (GPGSController.controller.authError)
        {
            titleText.text = "Log in to view leaderboards!";
        }
        GPGSController.controller.loadSuccess = false;
        GPGSController.controller.loadFailure = false;
        GPGSController.controller.authError = false;
    }

    /// <summary>
    /// Waits a frame, asks GPGSController to build dataString, polls until dataStringLoadComplete,
    /// displays the string, then clears that flag for the next load.
    /// </summary>
    private IEnumerator DoGetLeaderboardText()
    {
        yield return null;
        GPGSController.controller.GetLeaderboardText();
        while (!GPGSController.controller.dataStringLoadComplete)
        {
            yield return null;
        }
        FormatAndDisplayLeaderboardText(GPGSController.controller.dataString);
        GPGSController.controller.dataStringLoadComplete = false;
    }

    /// <summary>
    /// Feeds a fixed sample string through the formatter.
    /// </summary>
    public void Test()
    {
        string test = "Level 20 High Scores;1,SamplePlayer,321.234;2,ThisNameIs20Characta,232.234;1,SamplePlayer,1.234;1,SamplePlayer,1.234;1,SamplePlayer,1.234;1,SamplePlayer,1.234;";
        FormatAndDisplayLeaderboardText(test);
    }

    /// <summary>
    /// Expects "title;rank,name,score;...;" with a trailing semicolon. The first field becomes the
    /// title and the empty last field is skipped. Each entry must have at least three
    /// comma-separated fields. For "T;1,A,5;" the split gives "T", "1,A,5" and "", so the title is
    /// T and the ranks read "\n1". Every entry is prefixed with a newline so that the three Text
    /// columns stay line-aligned.
    /// </summary>
    public void FormatAndDisplayLeaderboardText(string data)
    {
        string[] formatted = data.Split(";"[0]);
        titleText.text = formatted[0];
        string ranks = string.Empty;
        string names = string.Empty;
        string scores = string.Empty;
        for (int i = 1; i < formatted.Length - 1; i++)
        {
            string[] split = formatted[i].Split(","[0]);
            ranks += "\n" + split[0];
            // The current player's name is wrapped in rich-text tags to show it white and italic.
            names += "\n" + (split[1].Equals(GPGSController.controller.currentPlayerDisplayName) ? "<color=white><i>" + split[1] + "</i></color>" : split[1]);
            scores += "\n" + split[2];
        }
        ranksText.text = ranks;
        namesText.text = names;
        scoresText.text = scores;
    }

    private void Update()
    {
    }
}
