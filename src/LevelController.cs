/*
 * Runs one level's bookkeeping. Start parses the achievement definitions, fills the menu's rows
 * and starts the timer. The hit methods count events into matching achievements. UpdateTimer stops
 * the clock and hands the time to the menu, and CheckForNewBestTime and UpdateAchievements then
 * read it. Best times are stored under this GameObject's name, and leaderboard runs post the time
 * in milliseconds.
 */
using System.Collections.Generic;
using UnityEngine;

public class LevelController : MonoBehaviour
{
    public float camSize = 12f;
    public Vector3 camStartPosition = new Vector3(0, 0, -10);
    public string playerType;

    // camera lock
    public bool lockCamera;

    // level number
    public int levelNumber;

    // timer
    public float timer;
    private bool runTimer;

    // achievements
    [Tooltip("Type, Constraint, Description")]
    public List<string> levelAchievements;
    private List<Achievement> achievements;

    private InGameMenuController inGameMenuController;
    private GameController gameController;

    public bool isLeaderboardRun;
    public string leaderboardId;

    private void Start()
    {
        inGameMenuController = GameObject.FindGameObjectWithTag("InGameMenu").GetComponent<InGameMenuController>();
        gameController = GameObject.FindGameObjectWithTag("GameController").GetComponent<GameController>();

        achievements = new List<Achievement>();

        int numAchievements = 0;

        foreach (string levelAchievementString in levelAchievements)
        {
            string[] split = levelAchievementString.Split(","[0]);
            Achievement achievement = Achievement.GenerateAchievement(split[0], split[1], split[2], split[3], "false");
            // Without a DataController nothing is kept, the count stays 0, and all three rows
            // become placeholders.
            if (DataController.controller != null)
            {
                achievement.SetCompletionConstraints();
                achievements.Add(achievement);

                numAchievements++;
                // The index is 1-based, matching the row names A1 to A3.
                achievement.index = numAchievements;
                achievement.status = DataController.controller.unlockedAchievements.Contains(achievement.id) ? "true" : "false";
                inGameMenuController.SetAchievementText(achievement.index, achievement.status, achievement.description);
            }
        }

        // Blanks the rows after the last one filled; one achievement leaves rows 2 and 3 empty.
        for (int i = numAchievements + 1; i <= 3; i++)
        {
            inGameMenuController.CreateAchievementPlaceHolder(i);
        }

        ResetAndStartTimer();
        inGameMenuController.SetLevelNumberText(levelNumber);
        UpdateBestTimeText();
    }

    public void WallHit()
    {
        foreach (Achievement achievement in achievements)
        {
            if (achievement.type == "WallHit")
            {
                achievement.wallHits++;
            }
        }
    }

    public void TouchHit()
    {
        foreach (Achievement achievement in achievements)
        {
            if (achievement.type == "TouchHit")
            {
                achievement.touchHits++;
            }
        }
    }

    public void DeathHit()
    {
        foreach (Achievement achievement in achievements)
        {
            if (achievement.type == "DeathHit")
            {
                achievement.deathHits++;
            }
        }
    }

    public void ThrowerHit(GameObject obj)
    {
        if (obj == null)
        {
            return;
        }
        foreach (Achievement achievement in achievements)
        {
            if (achievement.type == "ThrowerHit")
            {
                achievement.throwerObjectsHit.Add(obj);
            }
        }
    }

    /// <summary>
    /// Each achievement re-evaluates its status. Outside sandbox mode, a completed one is unlocked
    /// on Google Play for a signed-in player and always locally. Its menu icon changes only when
    /// DataController.UnlockAchievement returns true.
    /// </summary>
    public void UpdateAchievements()
    {
        inGameMenuController.SetLevelNumberText(levelNumber);
        foreach (Achievement achievement in achievements)
        {
            achievement.UpdateStatus();
            if (achievement.status == "true" && !gameController.sandboxMode)
            {
                if (Social.localUser.authenticated)
                {
                    // unlock google play achievement
                    GPGSController.controller.UnlockAchievement(achievement.id);
                }

                if (DataController.controller.UnlockAchievement(achievement.id))
                {
                    inGameMenuController.UpdateStatus(achievement);
                }
            }
        }

        if (isLeaderboardRun)
        {
            // The time is posted ×1000, so 12.345 s becomes 12345.
            inGameMenuController.PostScoreAndShowLeaderboard(leaderboardId, timer * 1000);
        }
    }

    public void UpdateBestTimeText()
    {
        if (DataController.controller == null)
        {
            return;
        }
        if (inGameMenuController != null)
        {
            if (DataController.controller.bestTimes.ContainsKey(gameObject.name))
            {
                // A stored time shows as the best; with none stored, -1 makes the menu show a
                // blank.
                inGameMenuController.SetBestTimeText((float)DataController.controller.bestTimes[gameObject.name]);
            }
            else
            {
                inGameMenuController.SetBestTimeText(-1);
            }
        }
    }

    /// <summary>
    /// A strictly lower time replaces the stored one; a first completion always counts as best.
    /// With 15.2 stored, 14.8 replaces it and sets bestTimeBeat, while 15.2 again does not.
    /// </summary>
    public void CheckForNewBestTime()
    {
        if (DataController.controller.bestTimes.ContainsKey(gameObject.name))
        {
            if (inGameMenuController.levelCompleteTime < (float)DataController.controller.bestTimes[gameObject.name])
            {
                inGameMenuController.bestTimeBeat = true;
                DataController.controller.bestTimes[gameObject.name] = inGameMenuController.levelCompleteTime;
            }
        }
        else
        {
            inGameMenuController.bestTimeBeat = true;
            DataController.controller.bestTimes[gameObject.name] = inGameMenuController.levelCompleteTime;
        }
    }

    public void ResetAchievementCounters()
    {
        if (achievements != null)
            foreach (Achievement achievement in achievements)
            {
                // Either counter type resets both wall and touch counts, and ThrowerHit empties
                // its list; deathHits are left unchanged.
                if (achievement.type == "WallHit" || achievement.type == "TouchHit")
                {
                    achievement.wallHits = 0;
                    achievement.touchHits = 0;
                }
                else if (achievement.type == "ThrowerHit")
                {
                    achievement.throwerObjectsHit.Clear();
                }
            }
    }

    public void ResetAndStartTimer()
    {
        // The menu reference is checked because it may be absent when this is called.
        if (inGameMenuController != null)
        {
            inGameMenuController.SetLevelTimeText(0);
            inGameMenuController.levelCompleteTime = 0;
        }
        timer = 0;
        runTimer = true;
    }

    public void StopTimer()
    {

    }

    /// <summary>
    /// Freezes the clock and publishes the time that WinAction and CheckForNewBestTime read.
    /// </summary>
    public void UpdateTimer()
    {
        runTimer = false;
        inGameMenuController.levelCompleteTime = timer;
    }

    private void Update()
    {
        if (runTimer)
        {
            timer += Time.deltaTime;
        }
    }
}
