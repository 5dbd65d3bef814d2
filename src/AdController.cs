using System;
using UnityEngine;
using UnityEngine.Advertisements;

/// <summary>
/// Shows ads through the ad service; kept across scenes like DataController. Each ad shows only
/// when the service is supported and initialized.
/// </summary>
public class AdController : MonoBehaviour
{
    public static AdController instance;
    public bool testMode;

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

    void Start()
    {
        if (Advertisement.isSupported)
        {
            Advertisement.Initialize("YOUR_UNITY_ADS_GAME_ID", testMode);
        }
    }

    // The remove-ads purchase stops these ads.
    public void ShowAd()
    {
        if (!DataController.controller.hasRemovedAds)
        {
            Show("video", null);
        }
    }

    public void ShowRewardedVideo()
    {
        Show("rewardedVideo", null);
    }

    public void ShowRewardVideoForKey()
    {
        Show("rewardedVideo", HandleKeyResult);
    }

    private void Show(string placementId, Action<ShowResult> resultCallback)
    {
        if (Advertisement.isSupported && Advertisement.isInitialized)
        {
            ShowOptions options = new ShowOptions();
            options.resultCallback = resultCallback;
            Advertisement.Show(placementId, options);
        }
    }

    // Only a finished video gives the key; GetAnotherKey reads the time as ticks.
    private void HandleKeyResult(ShowResult result)
    {
        if (result == ShowResult.Finished)
        {
            DataController.controller.keyCount++;
            DataController.controller.lastTimeGotKey = DateTime.Now.Ticks;
            DataController.controller.Save();
            StartCoroutine(MenuController.menu.ShowKeyCount());
        }
    }
}
