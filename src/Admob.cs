/// <summary>
/// Serializable holder for the AdMob unit ID strings of interstitial, banner and rewarded ads, one
/// each for Android and iOS, editable in the Unity inspector.
/// </summary>
[System.Serializable]
public class Admob
{
    [UnityEngine.Header("Interstitial")]
    public string androidInterstitial;
        
    public string iosInterstitial;
    
    [UnityEngine.Header("Banner")]
    public string androidBanner;
        
    public string iosBanner;
    
    [UnityEngine.Header("RewardedVideo")]
    public string androidRewarded;
        
    public string iosRewarded;
}
