/*
 * Drives a freshly built level through the stub engine frame by frame and checks the enemy's
 * motion and animator flags, the win, loss, pause and loading screens, and the PlayerPrefs
 * counters. Each test's constructor captures console output, where the ad stub prints each
 * request, resets the time scale and rebuilds the level. Rebuilding clears objects and pending
 * invokes, but PlayerPrefs and Time.time carry over between tests, so values such as cash are
 * compared with what was read at the start.
 */
using System;
using System.IO;
using Invector;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class LevelTests
{
	/// <summary>
	/// Collects the ad stub's printed requests so tests can check which ad was asked for.
	/// </summary>
	StringWriter ads = new StringWriter();
	GameControllerMain controller => Level.Controller;
	Animator enemy;
	Transform body;

	public LevelTests()
	{
		Console.SetOut(ads);
		// Win, loss and pause leave the time scale at 0, which would freeze every following frame.
		Time.timeScale = 1;
		Level.Build("3");
		enemy = Level.Enemy.GetComponent<Animator>();
		body = Level.Enemy.transform;
	}

	void Contact()
	{
		// A short frame before each touch lets Start, Update and due invokes run between hits.
		Engine.Frame(0.02f);
		Level.Contact();
	}

	[Fact]
	public void EnemyFallsToTheFloorAndPunchesFromNineToTenUnits()
	{
		body.position = new Vector3(0, 3, 9);
		Engine.Frame(0.1f);
		// One 0.1 s frame drops the enemy from y = 3 to 1.8; within Play(1) it settles on the
		// floor, and at 9 units from the player it punches.
		Assert.Equal("(0.00, 1.80, 9.00)", body.position.ToString());
		Level.Play(1);
		Assert.Equal("(0.00, 0.00, 9.00)", body.position.ToString());
		Assert.True(enemy.GetBool("Punch"));
	}

	[Fact]
	public void EnemyChasesThePlayerFartherThanTenUnits()
	{
		body.position = new Vector3(30, 0, 0);
		Engine.Frame(0.1f);
		// Each step is about 0.4 units, Speed 4 over 0.1 s: the first goes along the starting +z
		// facing, and the second, (-0.28, 0, 0.28), is turned halfway toward the player at the
		// origin.
		Assert.Equal("(30.00, 0.00, 0.40)", body.position.ToString());
		Engine.Frame(0.1f);
		Assert.Equal("(29.72, 0.00, 0.68)", body.position.ToString());
		Assert.False(enemy.GetBool("Punch"));
	}

	[Fact]
	public void ContactsHitOnlyWhilePlayerHitIsOneAndTheThirdKillsAndWinsTheLevel()
	{
		var cash = PlayerPrefs.GetInt("PlayerCash");
		Contact();
		// PlayerHit is still unset here, so this touch must not count as a hit.
		Assert.False(enemy.GetBool("GetHit"));
		PlayerPrefs.SetInt("PlayerHit", 1);
		Contact();
		Contact();
		Contact();
		Assert.True(enemy.GetBool("GetHit"));
		Level.Play(0.2f);
		// The hit flag clears within 0.2 s, and three hits have not yet killed the enemy.
		Assert.False(enemy.GetBool("GetHit") || enemy.GetBool("Dead"));
		for (int i = 0; i < 15; i++)
			Contact();
		var position = body.position;
		Level.Play(1);
		Assert.True(enemy.GetBool("Dead") && enemy.GetBool("GetHit"));
		// Once dead, the enemy no longer moves.
		Assert.Equal(position, body.position);
		Assert.Equal("Target : 1/1", controller.TargetText.text);
		Level.Play(1.1f);
		// The complete screen appears about a second after the kill, freezing time and hiding the
		// mini map.
		Assert.True(controller.LevelCompleteGUI.activeSelf && !controller.miniMap.activeSelf && Time.timeScale == 0);
		Assert.True(controller.BGMusic.clip == controller.LevelCompleteClip && controller.BGMusic.isPlaying && controller.BGMusic.loop);
		Assert.Equal(cash + 200, PlayerPrefs.GetInt("PlayerCash"));
	}

	[Fact]
	public void LevelStartResetsTheCountersAndShowsTheTarget()
	{
		// Stale counters, a hidden map and a zero time scale are set up so the first frame's Start
		// can be seen resetting each of them.
		PlayerPrefs.SetInt("EnemiesCount", 5);
		PlayerPrefs.SetInt("PlayersCarDestroys", 1);
		controller.miniMap.SetActive(false);
		Time.timeScale = 0;
		Engine.Frame(0.1f);
		Assert.Equal(0, PlayerPrefs.GetInt("PlayersCarDestroys"));
		// EnemiesCount was 5, yet the target reads 0, so Start has zeroed the kill count.
		Assert.Equal("Target : 0/1", controller.TargetText.text);
		Assert.True(controller.miniMap.activeSelf && Time.timeScale == 1);
		Assert.Contains("CacheInterstitialNew", ads.ToString());
		Assert.Same(Level.Player.GetComponent<vThirdPersonMotor>(), controller.PlayerHealth);
	}

	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void LevelIsLostTwoSecondsAfterThePlayerDiesOrItsCarIsDestroyed(bool dies)
	{
		var cash = PlayerPrefs.GetInt("PlayerCash");
		Engine.Frame(0.1f);
		if (dies)
			controller.PlayerHealth.currentHealth = 0;
		else
			PlayerPrefs.SetInt("PlayersCarDestroys", 1);
		// The loss must not show before about 2 s: hidden at 1.9 s, shown by 2.2 s.
		Level.Play(1.9f);
		Assert.False(controller.LevelLoseGUI.activeSelf);
		Level.Play(0.3f);
		Assert.True(controller.LevelLoseGUI.activeSelf && !controller.miniMap.activeSelf && Time.timeScale == 0);
		Assert.True(controller.BGMusic.clip == controller.levelFailCLip && controller.BGMusic.isPlaying && controller.BGMusic.loop);
		Assert.Equal(cash, PlayerPrefs.GetInt("PlayerCash"));
		Assert.Contains("ShowAdsMainMenu", ads.ToString());
	}

	[Fact]
	public void PauseFreezesAndResumeUndoes()
	{
		Engine.Frame(0.1f);
		controller.PauseMenu();
		Assert.True(Time.timeScale == 0 && AudioListener.pause && !controller.miniMap.activeSelf && controller.PauseGUI.activeSelf);
		controller.Resume();
		Assert.True(Time.timeScale == 1 && !AudioListener.pause && controller.miniMap.activeSelf && !controller.PauseGUI.activeSelf);
	}

	/// <summary>
	/// Checks that the loading screens show at once, that the scene stays until 3.9 s and has
	/// changed by 4.1 s, that the old player is gone, and that the given ad was requested.
	/// </summary>
	void Loads(Action button, string scene, string ad)
	{
		var level = SceneManager.GetActiveScene().name;
		button();
		Assert.True(controller.loadingImage.activeSelf && controller.LoadingText.activeSelf);
		Level.Play(3.9f);
		Assert.Equal(level, SceneManager.GetActiveScene().name);
		Level.Play(0.2f);
		Assert.Equal(scene, SceneManager.GetActiveScene().name);
		Assert.Null(GameObject.FindGameObjectWithTag("Player"));
		Assert.Contains(ad, ads.ToString());
	}

	[Fact]
	public void FromPauseMenuAndNoShowAndHideTheExitDialogAndYesLoadsTheMainMenu()
	{
		Engine.Frame(0.1f);
		controller.PauseMenu();
		controller.Menu();
		Assert.True(controller.ExitGUI.activeSelf && controller.miniMap.activeSelf);
		controller.No();
		Assert.False(controller.ExitGUI.activeSelf);
		Loads(controller.Yes, "MainMenu", "ShowAdsMainMenu");
	}

	[Fact]
	public void RestartReloadsTheLevelFromTheLoseScreen()
	{
		Engine.Frame(0.1f);
		controller.PlayerHealth.currentHealth = 0;
		Level.Play(2.2f);
		Loads(controller.Restart, "3", "ShowVideoAdsAchievementWithDelay");
	}

	[Fact]
	public void FromTheCompleteScreenNextLoadsTheLevelAndStoresItsRequestButTheLastGoesToTheMenu()
	{
		foreach (var (level, next) in new[] { ("3", "4"), ("10", "MainMenu") })
		{
			Level.Build(level);
			Engine.Frame(0.1f);
			// Setting the kill count to the level's single enemy completes it without a fight.
			PlayerPrefs.SetInt("EnemiesCount", 1);
			Level.Play(2.2f);
			Loads(() => controller.Next(4), next, "ShowAdsMainMenu");
		}
		// The stored request is read after both rounds, so it reflects the last Next call.
		Assert.Equal(3, PlayerPrefs.GetInt("LevelRequested"));
	}
}
