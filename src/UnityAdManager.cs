/*
 * Shows Unity Ads interstitial or rewarded videos and reports completion through OnAdFinished.
 * Awake registers the static instance and initializes the SDK with the platform's game id, in test
 * mode for development builds. ShowAd either raises OnAdFinished at once, or shows the ad with
 * AdCallbackhandler as the result callback. That callback pays out rewards and then raises
 * OnAdFinished, so subscribers are notified directly on each skip path and otherwise after the ad
 * result.
 */
using UnityEngine;
using UnityEngine.Advertisements;


public class UnityAdManager : MonoBehaviour
{
    /// <summary>
    /// Remembers which kind of ad ShowAd started so AdCallbackhandler knows whether to pay a
    /// reward.
    /// </summary>
    protected bool isRewardedAd;
    public static UnityAdManager instance = null;

    public System.Action OnAdFinished;

    private string gameId=string.Empty;

    private void Awake()
    {
        instance = this;

        if (Application.platform == RuntimePlatform.Android)
        {
            gameId= ConfigController.Config.unityAdsAndroidGameId;
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            gameId = ConfigController.Config.unityAdsIOSGameId;
        }

        Advertisement.Initialize(gameId, DevelopmentBuild.instance.IsDevelopmentBuild);
    }

    public void ShowAd(bool isRewardedAd = false)
    {
        // Rewarded ads bypass both this removed-ads check and the level threshold below.
        if (CUtils.IsAdsRemoved() == true && isRewardedAd == false)
        {
            OnAdFinished?.Invoke();
            return;
        }

        // Interstitials start only past the configured level: with adsStartAtLevelNumber 5,
        // unlocked level number 5 still skips and level 6 shows.
        if (isRewardedAd == false && LevelManager.instance.GetLevelNumber(GameState.UnlockedWorld, GameState.UnlockedLevel) <= ConfigController.Config.adsStartAtLevelNumber)
        {
            OnAdFinished?.Invoke();
            return;
        }

        this.isRewardedAd = isRewardedAd;

        string zone = isRewardedAd ? "rewardedVideo" : "video";

        ShowOptions options = new ShowOptions();
        options.resultCallback = AdCallbackhandler;
        // When the placement is not ready, no ad is shown and callers continue as if it had
        // finished.
        if (Advertisement.IsReady(zone))
        {
            Advertisement.Show(zone, options);
        }
        else
        {
            OnAdFinished?.Invoke();
        }
    }



    void AdCallbackhandler(ShowResult result)
    {
        switch (result)
        {
            case ShowResult.Finished:
                if (isRewardedAd)
                {
                    Debug.Log("Reward-Ad Finished. Rewarding player...");
                    Sound.instance.Play(Sound.Others.RewardedAdThankYou);
                    // The token sound plays 0.7 seconds after the thank-you sound, while the
                    // credit and toast happen immediately.
                    Timer.Schedule(this,0.7f, () =>
                    {
                        Sound.instance.Play(Sound.Others.TokenIncrease);
                    });
                    TokenCurrencyManager.instance.CreditBalance(ConfigController.Config.rewardedVideoAmount);
                    Toast.instance.ShowMessage(string.Format("{0} Tokens Collected!", ConfigController.Config.rewardedVideoAmount), 1.5f);
                }
                else
                {
                    Debug.Log("Non-Reward-Ad Finished.");
                }
                break;
            case ShowResult.Skipped:
                Debug.Log("Ad skipped. Son, I am dissapointed in you");
                break;
            case ShowResult.Failed:
                Debug.Log("Ad Failed. I swear this has never happened to me before");
                break;
        }

        OnAdFinished?.Invoke();
    }


    /// <summary>
    /// Sets timeScale to 0 while an ad is showing and restores the previous value afterwards; it
    /// waits one frame before it starts polling isShowing.
    /// </summary>
    System.Collections.IEnumerator WaitForAd()
    {
        float currentTimeScale = Time.timeScale;
        Time.timeScale = 0f;

        yield return null;

        while (Advertisement.isShowing)
            yield return null;

        Time.timeScale = currentTimeScale;
    }
}
