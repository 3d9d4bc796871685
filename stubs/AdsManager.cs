// Stand-in for the ad service, which can't be had here: no ad is loaded or shown, each one is only
// printed. A rewarded video is watched at once and always rewards the player.
using UnityEngine;

public class AdsManager : MonoBehaviour
{
    public static AdsManager _instance;

    public bool videoAdAvailable = true;

    private void Awake()
    {
        _instance = this;
    }

    public bool HasVideoAdAvailable()
    {
        return videoAdAvailable;
    }

    public void ShowInterstitial()
    {
        // Ads stay away once removing them was bought.
        if (PlayerPrefs.GetInt("isAdsRemoved", 0) == 1)
        {
            return;
        }
        Debug.Log("[ad] interstitial shown");
    }

    public void ShowRewardBasedVideo()
    {
        Debug.Log("[ad] rewarded video watched");
        UIManager._instance.RewardThePlayer();
    }
}
