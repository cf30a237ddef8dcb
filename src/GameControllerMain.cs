/*
 * Runs a level's win and lose flow, its menus and its ad requests. Start resets the shared
 * PlayerPrefs counters and the time scale. Update polls "EnemiesCount", "PlayersCarDestroys" and
 * the player's health, refreshes the target label, and on a result sets a one-shot flag and
 * schedules LevelComplete or LevelLose two seconds later. Those freeze time, loop the result music
 * and show the result panel. The Restart, Next and Yes handlers show a loading screen, restore the
 * time scale and load a scene after a 4 s Invoke. Ad calls go by SendMessage to an object tagged
 * "admob" when one exists.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

using Invector;

public class GameControllerMain : MonoBehaviour {
	
	public GameObject LevelCompleteGUI;
	public GameObject LevelLoseGUI;
	public GameObject PauseGUI;
	public GameObject ExitGUI;
	
	int EnemiesCount;
	public int TotalEnemies;
	
	bool IsGameOver;
	bool isGameCompleted;
	int PlayerCarsStatus;
	
	public vThirdPersonMotor PlayerHealth;
	
	public AudioSource BGMusic;
	public AudioClip levelFailCLip;
	public AudioClip LevelCompleteClip;
	
	public GameObject loadingImage;
	public GameObject LoadingText;
	
	int NextLeveltoLoad;
	
	public GameObject Map;
	
	public Text TargetText;
	
	public GameObject miniMap;
	
	void Start ()
	{  
		CasheAds();
		miniMap.SetActive(true);
		TargetText = TargetText.GetComponent<Text>();
		
		AudioListener.pause = false;
		Time.timeScale = 1f;
		PlayerPrefs.SetInt("PlayersCarDestroys" , 0);
		
		PlayerHealth = GameObject.FindGameObjectWithTag("Player").GetComponent<vThirdPersonMotor>();
		
			// Zeroed here because enemies increment this key, so a reloaded level starts its count
			// again from 0.
			PlayerPrefs.SetInt("EnemiesCount" , 0);
			Time.timeScale = 1f;
	
			
	}
	
	// Update is called once per frame
	void Update () 
	{
		PlayerCarsStatus = PlayerPrefs.GetInt("PlayersCarDestroys");
		EnemiesCount = PlayerPrefs.GetInt("EnemiesCount");
		TargetText.text = "Target : " + EnemiesCount + "/" + TotalEnemies;
		
		// IsGameOver is shared by the health and car checks, so LevelLose is scheduled at most
		// once.
		if (PlayerHealth.currentHealth <= 0 && !IsGameOver)
			{
				WaitToLose();
			}
		
		// Level lose as player cars are destroyed
		{
		if(PlayerCarsStatus == 1 && !IsGameOver)
			{
			WaitToLose();
			}
		}
		
		//Level Complete
		{
		// Exact match: with TotalEnemies 5 the level completes when the fifth enemy's death is
		// counted.
		if(EnemiesCount == TotalEnemies && !isGameCompleted)
		{
			WaitToComplete();
		}
		}
		
	}
	
	void WaitToComplete()
	{
		isGameCompleted = true;
		
		Invoke("LevelComplete" , 2);
	}
	void WaitToLose()
	{
		IsGameOver = true;
		Invoke("LevelLose", 2);
	}
	
	
	public void LevelComplete()
	{
		showad();
		
		// Freezing time stops Update-driven gameplay; every scene-loading path sets the time scale
		// back to 1 first.
		Time.timeScale = 0f;
		BGMusic.clip = LevelCompleteClip;
		BGMusic.Play();
		BGMusic.loop = true;
		miniMap.SetActive(false);
		LevelCompleteGUI.SetActive(true);
				
	 int CurrentPlayerMoney = PlayerPrefs.GetInt("PlayerCash");
	 // Each completion adds 200 to the stored cash, e.g. 350 becomes 550.
	 int IncreasedMoney = CurrentPlayerMoney + 200;
	 PlayerPrefs.SetInt("PlayerCash" , IncreasedMoney);
		
	}
	
	public void LevelLose()
	{
		
		showad();
		
		Time.timeScale = 0f;
		BGMusic.clip = levelFailCLip;
		BGMusic.Play();
		BGMusic.loop = true;
		miniMap.SetActive(false);
		LevelLoseGUI.SetActive(true);
	}
	
	public void PauseMenu()
	{
		Time.timeScale = 0f;
		// Pauses all audio along with time; Resume clears both.
		AudioListener.pause = true;
		miniMap.SetActive(false);
		PauseGUI.SetActive(true);
	}
	
	void WaitForMenu()
	{
		
		showad();
		
		Time.timeScale = 1f;
		Map.SetActive(false);
		SceneManager.LoadScene("MainMenu");
	}
	
	public void Menu()
	{
		miniMap.SetActive(true);
		ExitGUI.SetActive(true);
	}

	
	void WaitForRestart()
	{
		
		Time.timeScale = 1f;
		ShowVideoAds();
		// Reloading the active scene by name reruns Start, which resets the counters.
		SceneManager.LoadScene(SceneManager.GetActiveScene().name);
	}

	public void Restart()
	{
		Map.SetActive(false);
		loadingImage.SetActive(true);
		LoadingText.SetActive(true);
		Time.timeScale = 1f;
		// Invoke runs on scaled time, so the time scale must be 1 before this call or the delayed
		// load would never fire from a frozen result screen.
		Invoke("WaitForRestart" , 4);	
	}
	
	void WaitForNext()
	{
		
		showad();
		
		Time.timeScale = 1f;
		
		// Scene "10" is treated as the last level and returns to the menu; otherwise, for example,
		// Next(4) stores 3 under "LevelRequested" and loads scene "4".
		if(SceneManager.GetActiveScene().name != "10")
		{
		PlayerPrefs.SetInt("LevelRequested" , NextLeveltoLoad - 1);
		SceneManager.LoadScene("" + NextLeveltoLoad);
		}
		else
		{
		SceneManager.LoadScene("MainMenu");
		}
		
	}
	
	public void Next(int NextLevel)
	{
		Map.SetActive(false);
		NextLeveltoLoad = NextLevel;
		loadingImage.SetActive(true);
		LoadingText.SetActive(true);
		Time.timeScale = 1f;
		Invoke("WaitForNext" , 4);
	}
	
	public void Resume()
	{
		Time.timeScale = 1f;
		
		AudioListener.pause = false;
		miniMap.SetActive(true);
		PauseGUI.SetActive(false);
	}

	public void Yes()
	{
		Map.SetActive(false);
		loadingImage.SetActive(true);
		LoadingText.SetActive(true);
		Time.timeScale = 1f;
		Invoke("WaitForMenu" , 4);
	}
	
	public void No()
	{
		ExitGUI.SetActive(false);
	}
	
	public void CasheAds()
	{
		// Returns null when no object has the tag, so every ad call is skipped in scenes without
		// one.
		GameObject admob_controller = GameObject.FindGameObjectWithTag("admob");
		if(admob_controller != null)
		{
			admob_controller.SendMessage("CacheInterstitialNew");
		}
	}
	
	public void showad()
	{
		GameObject admob_controller = GameObject.FindGameObjectWithTag("admob");
		if(admob_controller != null)
		{
			admob_controller.SendMessage("ShowAdsMainMenu");
		}
	}
	public void ShowVideoAds()
	{
		GameObject admob_controller = GameObject.FindGameObjectWithTag("admob");
		if(admob_controller != null)
		{
			admob_controller.SendMessage("ShowVideoAdsAchievementWithDelay");
		}
		
	}

	
	
}
