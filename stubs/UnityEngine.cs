// Stand-in for the Unity engine: only what the level's scripts call and the host's part needs.
// Engine.Frame runs one frame; the floor is y = 0 and there is no other physics.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using N = System.Numerics;

namespace UnityEngine
{
	public static class Engine
	{
		internal static List<GameObject> objects = new();
		internal static List<(MonoBehaviour target, string method, float due)> invokes = new();

		public static void Frame(float seconds)
		{
			Time.deltaTime = seconds * Time.timeScale;
			Time.time += Time.deltaTime;
			var behaviours = objects.Where(o => o.activeSelf).SelectMany(o => o.components.OfType<MonoBehaviour>()).ToList();
			foreach (var b in behaviours.Where(b => !b.started))
			{
				b.started = true;
				Call(b, "Start");
			}
			foreach (var b in behaviours)
				Call(b, "Update");
			foreach (var i in invokes.ToList())
				if (i.due <= Time.time && invokes.Remove(i))
					Call(i.target, i.method);
		}

		internal static void Call(object target, string method, object arg = null)
		{
			var m = target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			m?.Invoke(target, m.GetParameters().Length == 0 ? null : new[] { arg });
		}
	}

	public static class Time
	{
		public static float deltaTime, time, timeScale = 1f;
	}

	public static class PlayerPrefs
	{
		/// <summary>
		/// Values live only in memory for the run, unlike Unity, which saves them between sessions.
		/// </summary>
		static Dictionary<string, int> ints = new();
		public static int GetInt(string key) => ints.GetValueOrDefault(key);
		public static void SetInt(string key, int value) => ints[key] = value;
	}

	public static class AudioListener
	{
		public static bool pause;
	}

	public class GameObject
	{
		public string tag;
		public bool activeSelf = true;
		public Transform transform;
		internal List<Component> components = new();

		public GameObject()
		{
			transform = AddComponent<Transform>();
			Engine.objects.Add(this);
		}

		public void SetActive(bool value) => activeSelf = value;

		public T AddComponent<T>() where T : Component, new()
		{
			var c = new T { gameObject = this };
			components.Add(c);
			return c;
		}

		public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

		/// <summary>
		/// Calls every component, not only behaviours, and ignores a missing receiver, unlike
		/// Unity, which calls only MonoBehaviours and logs an error when none has the method.
		/// </summary>
		public void SendMessage(string method, object value = null)
		{
			foreach (var c in components.ToList())
				Engine.Call(c, method, value);
		}

		/// <summary>
		/// A tag that is not defined gives null here, unlike Unity, which throws.
		/// </summary>
		public static GameObject FindGameObjectWithTag(string tag) => Engine.objects.Find(o => o.activeSelf && o.tag == tag);
	}

	public class Component
	{
		public GameObject gameObject;
		public Transform transform => gameObject.transform;
		public T GetComponent<T>() => gameObject.GetComponent<T>();
	}

	public class MonoBehaviour : Component
	{
		internal bool started;
		public void Invoke(string method, float time) => Engine.invokes.Add((this, method, Time.time + time));
	}

	public class Transform : Component
	{
		public Vector3 position;
		public Quaternion rotation = new Quaternion { q = N.Quaternion.Identity };
		public void Translate(Vector3 translation) => position += (Vector3)N.Vector3.Transform(translation, rotation.q);
	}

	public struct Vector3
	{
		public float x, y, z;
		public Vector3(float x, float y, float z) => (this.x, this.y, this.z) = (x, y, z);
		public static Vector3 zero => new Vector3(0, 0, 0);
		public static Vector3 forward => new Vector3(0, 0, 1);
		public static implicit operator N.Vector3(Vector3 v) => new N.Vector3(v.x, v.y, v.z);
		public static explicit operator Vector3(N.Vector3 v) => new Vector3(v.X, v.Y, v.Z);
		public static Vector3 operator +(Vector3 a, Vector3 b) => (Vector3)((N.Vector3)a + b);
		public static Vector3 operator -(Vector3 a, Vector3 b) => (Vector3)((N.Vector3)a - b);
		public static Vector3 operator *(Vector3 a, float d) => (Vector3)((N.Vector3)a * d);
		public static float Distance(Vector3 a, Vector3 b) => N.Vector3.Distance(a, b);
		public override string ToString() => $"({x:F2}, {y:F2}, {z:F2})";
	}

	public struct Quaternion
	{
		internal N.Quaternion q;

		// Turns +z to forward with y kept up: a yaw about y, then a pitch about x.
		public static Quaternion LookRotation(Vector3 forward)
		{
			var yaw = MathF.Atan2(forward.x, forward.z);
			var pitch = -MathF.Atan2(forward.y, MathF.Sqrt(forward.x * forward.x + forward.z * forward.z));
			return new Quaternion { q = N.Quaternion.CreateFromYawPitchRoll(yaw, pitch, 0) };
		}

		public static Quaternion Slerp(Quaternion a, Quaternion b, float t) => new Quaternion { q = N.Quaternion.Slerp(a.q, b.q, Math.Clamp(t, 0f, 1f)) };
	}

	public class Animator : Component
	{
		Dictionary<string, bool> bools = new();
		public void SetBool(string name, bool value) => bools[name] = value;
		public bool GetBool(string name) => bools.GetValueOrDefault(name);
	}

	public class CharacterController : Component
	{
		public bool isGrounded;

		public void Move(Vector3 motion)
		{
			var p = transform.position + motion;
			isGrounded = p.y <= 0;
			p.y = Math.Max(p.y, 0);
			transform.position = p;
		}
	}

	public class ControllerColliderHit
	{
		public GameObject gameObject;
	}

	public class AudioClip { }

	public class AudioSource : Component
	{
		public AudioClip clip;
		public bool loop, isPlaying;
		public void Play() => isPlaying = true;
	}
}

namespace UnityEngine.UI
{
	public class Text : Component
	{
		public string text;
	}
}

namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		public string name;
	}

	public static class SceneManager
	{
		static Scene active;

		public static Scene GetActiveScene() => active;

		/// <summary>
		/// Takes effect at once and loads no scene content, unlike Unity, which finishes the load
		/// in the next frame.
		/// </summary>
		public static void LoadScene(string sceneName)
		{
			active.name = sceneName;
			Engine.objects.Clear();
			Engine.invokes.Clear();
		}
	}
}
