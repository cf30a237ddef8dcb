// Does the engine's part for one level: builds its scene from the real classes and plays its frames.
using System;
using Invector;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Loading first matters: it clears every registered object and pending Invoke, so everything built
/// below must be created after it or it would be lost.
/// </summary>
public static class Level
{
	public static GameObject Player, Enemy;
	public static GameControllerMain Controller;

	public static void Build(string scene)
	{
		SceneManager.LoadScene(scene);
		// The tag lets GameObject.FindGameObjectWithTag find the player; the player keeps the
		// default position at the origin.
		Player = new GameObject { tag = "Player" };
		Player.AddComponent<vThirdPersonMotor>();
		new GameObject { tag = "admob" }.AddComponent<AdmobController>();
		Enemy = new GameObject();
		// The enemy starts 5 units above the floor at y = 0 and 30 units from the player, so the
		// first frames show a fall and then a chase.
		Enemy.transform.position = new Vector3(30, 5, 0);
		var ai = Enemy.AddComponent<EnemyAI>();
		ai.Speed = 4;
		ai.RotationDamping = 5;
		Enemy.AddComponent<CharacterController>();
		Enemy.AddComponent<Animator>();
		Controller = new GameObject().AddComponent<GameControllerMain>();
		// Each panel is a plain object whose only state is whether it is shown; the two maps start
		// visible and every other screen hidden.
		Controller.LevelCompleteGUI = Screen(false);
		Controller.LevelLoseGUI = Screen(false);
		Controller.PauseGUI = Screen(false);
		Controller.ExitGUI = Screen(false);
		Controller.loadingImage = Screen(false);
		Controller.LoadingText = Screen(false);
		Controller.Map = Screen(true);
		Controller.miniMap = Screen(true);
		Controller.TargetText = new GameObject().AddComponent<Text>();
		Controller.BGMusic = new GameObject().AddComponent<AudioSource>();
		Controller.levelFailCLip = new AudioClip();
		Controller.LevelCompleteClip = new AudioClip();
		// With one enemy in the level, a single kill is the whole target, which the tests read as
		// "Target : 1/1".
		Controller.TotalEnemies = 1;
	}

	static GameObject Screen(bool shown)
	{
		var screen = new GameObject();
		screen.SetActive(shown);
		return screen;
	}

	public static void Play(float seconds)
	{
		// Starting half a step in makes the frame count round(seconds / 0.1) despite float drift:
		// Play(1) runs t = 0.05 to 0.95, ten frames, and Play(0.2) runs two.
		for (float t = 0.05f; t < seconds; t += 0.1f)
			Engine.Frame(0.1f);
	}

	/// <summary>
	/// Touch is simulated by sending the collision message to every component on the enemy, with
	/// the player as the object that was hit.
	/// </summary>
	public static void Contact() => Enemy.SendMessage("OnControllerColliderHit", new ControllerColliderHit { gameObject = Player });

	static void Show(string step)
	{
		var enemy = Enemy.GetComponent<Animator>();
		Console.WriteLine($"{step}: enemy {Enemy.transform.position}, Punch {enemy.GetBool("Punch")}, Dead {enemy.GetBool("Dead")}, {Controller.TargetText.text}, "
			+ $"complete {Controller.LevelCompleteGUI.activeSelf}, cash {PlayerPrefs.GetInt("PlayerCash")}, scene {SceneManager.GetActiveScene().name}");
	}

	public static void Main()
	{
		Build("3");
		Play(1);
		Show("falls and chases");
		Play(6);
		Show("reaches the player");
		// Contacts count as hits only while this value is 1, so it is set before the three touches
		// below.
		PlayerPrefs.SetInt("PlayerHit", 1);
		for (int i = 0; i < 3; i++)
		{
			Play(0.2f);
			Contact();
		}
		Play(0.2f);
		Show("hit three times");
		Play(2.5f);
		Show("2.5 s later");
		// The next scene loads about 4 s after this call, so Play(4.5) is long enough to show it.
		Controller.Next(4);
		Play(4.5f);
		Show("Next(4)");
	}
}
