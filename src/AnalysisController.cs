using System.Collections.Generic;
using UnityEngine;

public enum Analyze { Install, HasBeatLevel3, HasBeatLevel7, HasBeatLevel11, UsedKey, YesReview, NoReview, LaterReview, UnlockedTail }

/// <summary>
/// Records the latest value of each analytics key; kept across scenes like DataController. No
/// outside service receives them.
/// </summary>
public class AnalysisController : MonoBehaviour
{
    public static AnalysisController instance;
    public Dictionary<Analyze, bool> data = new Dictionary<Analyze, bool>();

    void Awake()
    {
        if (instance == null)
        {
            DontDestroyOnLoad(gameObject);
            instance = this;
        }
        else if (instance != this)
        {
            Destroy(gameObject);
        }
    }

    public void UpdateData(Analyze key, bool value)
    {
        data[key] = value;
        Debug.Log("Analysis: " + key + " = " + value);
    }
}
