// Stand-in for the ad service's controller: it shows no ad and prints which was asked for.
using System;
using UnityEngine;

public class AdmobController : MonoBehaviour
{
	void CacheInterstitialNew() => Console.WriteLine("ad: CacheInterstitialNew");
	void ShowAdsMainMenu() => Console.WriteLine("ad: ShowAdsMainMenu");
	void ShowVideoAdsAchievementWithDelay() => Console.WriteLine("ad: ShowVideoAdsAchievementWithDelay");
}
