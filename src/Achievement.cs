/*
 * Holds one achievement's goal and progress counters, and decides when it counts as complete.
 * GenerateAchievement builds an instance from strings, SetCompletionConstraints copies winValue
 * into the threshold for the achievement's type, and UpdateStatus compares the matching counter
 * with that threshold. Callers must call SetCompletionConstraints before UpdateStatus. Until then
 * every threshold is -1, so only a "Free" achievement can complete.
 */
using UnityEngine;
using System.Collections.Generic;

public class Achievement {

    public string id;
    public string type;
    public string status;
    public string description;

    public int wallHits;
    public int touchHits;
    public int deathHits;
    public int index;
    /// <summary>
    /// Only created when type is "ThrowerHit". As a set, it counts each distinct GameObject once.
    /// </summary>
    public HashSet<GameObject> throwerObjectsHit;

    public int winValue = -1;
    public int wallHitsToComplete = -1;
    public int touchHitsToComplete = -1;
    public int deathHitsToComplete = -1;
    public int throwerHitsToComplete = -1;

    void Start () {

    }

    /// <summary>
    /// int.Parse throws a FormatException if winValue is not a whole number.
    /// </summary>
    public static Achievement GenerateAchievement(string id, string achievementType, string winValue, string achievementDescription, string achievementStatus = "false")
    {
        Achievement achievement = new Achievement();
        achievement.type = achievementType;
        achievement.id = id;
        achievement.winValue = int.Parse(winValue);
        achievement.status = achievementStatus;
        achievement.description = achievementDescription;
        achievement.index = 0;
        if (achievement.type == "ThrowerHit")
        {
            achievement.throwerObjectsHit = new HashSet<GameObject>();
        }
        return achievement;
    }

    /// <summary>
    /// Completion means the counter is at or below the threshold. For example, with winValue 3, two
    /// wall hits complete it and four do not. Once set to "true", status is never set back.
    /// </summary>
    public void UpdateStatus()
    {
        if (type == "WallHit" && wallHits <= wallHitsToComplete)
        {
            status = "true";
        }
        else if (type == "TouchHit" && touchHits <= touchHitsToComplete)
        {
            status = "true";
        }
        else if (type == "DeathHit" && deathHits <= deathHitsToComplete)
        {
            status = "true";
        }
        else if (type == "ThrowerHit" && throwerObjectsHit.Count <= throwerHitsToComplete)
        {
            status = "true";
        }
        else if (type == "Free")
        {
            status = "true";
        }
    }

    public void SetCompletionConstraints()
    {
        if (type == "WallHit")
        {
            wallHitsToComplete = winValue;
        }
        else if (type == "TouchHit")
        {
            touchHitsToComplete = winValue;
        }
        else if (type == "DeathHit")
        {
            deathHitsToComplete = winValue;
        }
        else if (type == "ThrowerHit")
        {
            throwerHitsToComplete = winValue;
        }
    }

    void Update () {

    }
}
