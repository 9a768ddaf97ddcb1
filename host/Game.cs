// The start: plays Unity's part for Lost Cubes. It creates the boot objects as the first scene would,
// registers the scenes, runs frames and feeds touches and keys. Tests call it as the program does.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace LostCubesHost
{
	public static partial class Game
	{
		// Prefabs sit under this object, marked as an asset: they never wake, clones of them do.
		static GameObject assets;

		// The boot objects, made inactive so that they wake once their inspector fields are set.
		static List<GameObject> managers;

		public static void Boot(string dataDir)
		{
			Directory.CreateDirectory(dataDir);
			EngineHost.Reset(Path.GetFullPath(dataDir));
			ForgetLastRun();
			RegisterScenes();

			assets = new GameObject("Assets");
			EngineHost.MarkPrefab(assets);
			managers = new List<GameObject>();

			// the first scene's camera; SceneManager hides it and loads "WelcomeScreen" over it
			GameObject bootScene = SceneRoot();
			bootScene.AddComponent<BaseScene>();

			SceneManager sceneManager = Manager<SceneManager>();
			sceneManager.currentScene = bootScene;
			sceneManager.screenBlockPrefab = Prefab("ScreenBlock");
			sceneManager.miniLoaderPrefab = Prefab("MiniLoader");
			sceneManager.adsLoaderPrefab = Prefab("AdsLoader");

			PopupManager popupManager = Manager<PopupManager>();
			popupManager.popupShadowPrefab = Prefab("PopupShadow");
			popupManager.popupPrefab = PopupPrefabs();

			AudioManager audio = Manager<AudioManager>();
			audio.bgm = Clips(typeof(BGM));
			audio.guiSfx = Clips(typeof(GUI_SFX));
			audio.boardSfx = Clips(typeof(BOARD_SFX));
			audio.cubeSfx = Clips(typeof(CUBE_SFX));
			audio.AudioSoruceHolder = Child(audio.gameObject, "AudioSources");
			audio.audioSourceBGM = Child(audio.gameObject, "BGM").AddComponent<AudioSource>();

			SFXManager sfx = Manager<SFXManager>();
			sfx.particleFxPrefabs = Prefabs("ParticleFx", typeof(PARTICLE_FX_TYPE));
			sfx.spriteFxPrefabs = Prefabs("SpriteFx", typeof(SPRITE_FX_TYPE));
			sfx.textFxPrefabs = Prefabs("TextFx", typeof(TEXT_FX_TYPE));
			sfx.streakFxPrefabs = Prefabs("StreakFx", typeof(STREAK_FX_TYPE));
			sfx.fruitFxPrefabs = Prefabs("FruitFx", Names(typeof(CubeType)).Take((int)CubeType.AppleHBomb).ToArray());
			sfx.iceFxPrefabs = new Transform[] { Prefab("IceFx") };
			sfx.sparkFxPrefabs = new Transform[] { Prefab("SparkFx") };

			TutorialManager tutorial = Manager<TutorialManager>();
			tutorial.TutorialAnimationSpritePrefabs = Prefabs("", typeof(TutorialAnimSpriteType));
			tutorial.ButtonNextPrefab = Prefab("ButtonNext");

			Manager<BoosterManager>();
			SetUpCubeManager(Manager<CubeManager>());
			Manager<SocialManager>();
			Manager<ServerUserManager>();
			Manager<FlurryCustomEventManager>();
			Manager<FlurryUtility>();
			Manager<Main>();

			// the scene opens: everything wakes with its inspector fields set, as in Unity
			bootScene.SetActive(true);
			foreach (GameObject manager in managers)
				manager.SetActive(true);
		}

		// A boot is a new process: handlers that the last run's objects (destroyed by the reset) left on
		// static events go, and so does an alert left on screen, with its handlers.
		static void ForgetLastRun()
		{
			foreach (Type type in typeof(Main).Assembly.GetTypes().Concat(typeof(EngineHost).Assembly.GetTypes()))
				if (!type.ContainsGenericParameters)
					foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
						if (typeof(Delegate).IsAssignableFrom(field.FieldType) && !field.IsInitOnly && !field.IsLiteral && field.GetValue(null) != null)
						{
							Delegate[] live = ((Delegate)field.GetValue(null)).GetInvocationList()
								.Where(d => !(d.Target is UnityEngine.Object) || (UnityEngine.Object)d.Target != null).ToArray();
							field.SetValue(null, Delegate.Combine(live));
						}
			if (EtceteraAndroid.ShownAlert != null)
			{
				typeof(EtceteraAndroidManager).GetField("alertButtonClickedEvent", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
				EtceteraAndroid.AnswerAlert(null);
			}
		}

		// ---------------------------------------------------------------- frames and input

		public static void Frame()
		{
			EngineHost.Frame();
		}

		public static void Wait(float seconds)
		{
			int frames = (int)Math.Ceiling(seconds / EngineHost.FrameStep - 0.001);
			for (int i = 0; i < frames && !EngineHost.QuitRequested; i++)
				Frame();
		}

		// Runs frames until SceneManager has finished loading a scene (or 10 s pass).
		public static void WaitLoaded()
		{
			for (float t = 0; t < 10f && !EngineHost.QuitRequested; t += EngineHost.FrameStep)
			{
				if (SceneManager.inst.state == SceneManager.ScenceState.Normal && SceneManager.inst.currentScene != null
					&& SceneManager.inst.currentScene.GetComponent<BaseScene>().isDone)
					return;
				Frame();
			}
		}

		public static void Tap(string name)
		{
			Vector2 p = ScreenPointOf(name);
			TapAt(p.x, p.y);
		}

		public static void TapAt(float x, float y)
		{
			Vector2 p = new Vector2(x, y);
			Touch(p, TouchPhase.Began);
			Touch(p, TouchPhase.Ended);
		}

		// One touch: down on the first object, moving over each next one, up on the last.
		public static void Drag(params string[] names)
		{
			List<Vector2> points = names.Select(ScreenPointOf).ToList();
			Touch(points[0], TouchPhase.Began);
			for (int i = 1; i < points.Count; i++)
			{
				Touch(points[i], TouchPhase.Moved);
				Touch(points[i], TouchPhase.Stationary);
			}
			Touch(points[points.Count - 1], TouchPhase.Ended);
		}

		// Two fingers about the middle of the screen, from 300 apart to 300 x factor apart, then lifted.
		public static void Pinch(float factor)
		{
			Vector2 middle = new Vector2(Screen.width / 2f, Screen.height / 2f), half = new Vector2(150, 0);
			for (int i = 0; i <= 11; i++)
			{
				Vector2 d = half * (1 + (factor - 1) * Math.Min(i, 10) / 10f);
				TouchPhase phase = i == 0 ? TouchPhase.Began : i == 11 ? TouchPhase.Ended : TouchPhase.Moved;
				EngineHost.SetTouches(new Touch(0, middle - d, phase), new Touch(1, middle + d, phase));
				Frame();
			}
		}

		public static void Key(string key)
		{
			EngineHost.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), key, true));
			Frame();
		}

		public static void Answer(string button)
		{
			EtceteraAndroid.AnswerAlert(button);
			Frame();
		}

		public static void Pause()
		{
			EngineHost.SetApplicationPause(true);
		}

		public static void Resume()
		{
			EngineHost.SetApplicationPause(false);
			Frame();
		}

		public static void Quit()
		{
			EngineHost.QuitApplication();
		}

		static void Touch(Vector2 p, TouchPhase phase)
		{
			EngineHost.SetTouches(new Touch(0, p, phase));
			Frame();
		}

		// The screen point of the middle of a live object's collider. NAME is an object's name (a clone's
		// "(Clone)" left out), or a path ending in it ("TextMusic/Switch/Slide"), or a board cell "x,y".
		static Vector2 ScreenPointOf(string name)
		{
			Vector3 world;
			int comma = name.IndexOf(',');
			if (comma > 0 && char.IsDigit(name[0]))
			{
				Transform tile = BoardTile(int.Parse(name.Substring(0, comma)), int.Parse(name.Substring(comma + 1)));
				if (tile == null)
					throw new ArgumentException("no board tile at " + name);
				world = Middle(tile.gameObject);
			}
			else
			{
				GameObject go = FindLive(name);
				if (go == null)
					throw new ArgumentException("nothing named " + name + " on screen");
				world = Middle(go);
			}
			Vector3 screen = SceneCamera().WorldToScreenPoint(world);
			return new Vector2(screen.x, screen.y);
		}

		// A button is touched on its sprite's collider (the one ClickItem tests), else the first collider under it.
		static Vector3 Middle(GameObject go)
		{
			ClickItem item = go.GetComponents<ClickItem>().FirstOrDefault();
			if (item != null && item.sprite != null)
				return item.sprite.collider.bounds.center;
			Collider c = go.GetComponentsInChildren<Collider>().FirstOrDefault();
			return c != null ? c.bounds.center : go.transform.position;
		}

		static Camera SceneCamera()
		{
			GameObject scene = SceneManager.inst.currentScene;
			if (scene == null)
				scene = GameObject.Find("Camera");
			return scene.GetComponent<Camera>();
		}

		// The live object of that name: under the topmost popup if one holds it, else the newest.
		public static GameObject FindLive(string name)
		{
			string[] path = name.Split('/');
			List<GameObject> found = Live().Where(go => Matches(go.transform, path)).ToList();
			if (found.Count == 0)
				return null;
			foreach (BasePopup popup in Popups())
			{
				GameObject inPopup = found.LastOrDefault(go => IsUnder(go.transform, popup.transform));
				if (inPopup != null)
					return inPopup;
			}
			return found[found.Count - 1];
		}

		static bool Matches(Transform t, string[] path)
		{
			for (int i = path.Length - 1; i >= 0; i--, t = t.parent)
			{
				if (t == null || BaseName(t.name) != path[i])
					return false;
			}
			return true;
		}

		static bool IsUnder(Transform t, Transform parent)
		{
			for (; t != null; t = t.parent)
			{
				if (t == parent)
					return true;
			}
			return false;
		}

		static string BaseName(string name)
		{
			return name.EndsWith("(Clone)") ? name.Substring(0, name.Length - "(Clone)".Length) : name;
		}

		static IEnumerable<GameObject> Live()
		{
			return EngineHost.LiveObjects().Where(go => go != null && go.activeInHierarchy);
		}

		// The popups on screen, the topmost first.
		static List<BasePopup> Popups()
		{
			return Live().Select(go => go.GetComponents<BasePopup>().FirstOrDefault())
				.Where(p => p != null && !p.toDestroy).Reverse().ToList();
		}
	}
}
