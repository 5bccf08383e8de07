using System;

[Serializable]
public class GameConfig
{
    public string unityAdsAndroidGameId;
    public string unityAdsIOSGameId;
    public int adsStartAtLevelNumber;
    public int rewardedVideoAmount;
}
