// What Unity's scenes and prefabs would hold: placeholder prefabs for the boot objects' inspector
// fields, and the scenes "WelcomeScreen", "LevelSelect", "GameScreen", "MainMenu", "InGameLoaderScreen".
// Only what the code cannot find by itself is added: the class on a root, a few named children,
// and the inspector numbers where 0 would break the code.
using System;
using System.Collections.Generic;
using System.Linq;
using GameScene;
using GameScene.Utils.Board;
using UnityEngine;

namespace LostCubesHost
{
	public static partial class Game
	{
		// The popup class of each POPUP_TYPE (PopupManager.popupPrefab is indexed by it).
		static readonly Dictionary<POPUP_TYPE, Type> popupClasses = new Dictionary<POPUP_TYPE, Type>
		{
			{ POPUP_TYPE.TEST_FACEBOOK, typeof(TestFacebookPopup) },
			{ POPUP_TYPE.SUMMARY_WIN, typeof(SummaryWinPopup) },
			{ POPUP_TYPE.BRIEF, typeof(BriefPopup) },
			{ POPUP_TYPE.SUMMARY_FAIL, typeof(SummaryFailPopup) },
			{ POPUP_TYPE.INFO, typeof(InfoPopup) },
			{ POPUP_TYPE.OPTION, typeof(OptionPopup) },
			{ POPUP_TYPE.HOW_TO_PLAY, typeof(HowToPlayPopup) },
			{ POPUP_TYPE.NO_TICKET, typeof(NoTicketPopup) },
			{ POPUP_TYPE.WELCOME, typeof(WelcomePopup) },
			{ POPUP_TYPE.GET_GOLD, typeof(GetGoldPopup) },
			{ POPUP_TYPE.TEST_FLURRY, typeof(TestFlurryPopup) },
			{ POPUP_TYPE.GET_TICKET, typeof(GetTicketPopup) },
			{ POPUP_TYPE.BRIEF_MSG, typeof(BriefMessagePopup) },
			{ POPUP_TYPE.FAIL_CONFIRM1, typeof(FailConfirmPopup) },
			{ POPUP_TYPE.FAIL_CONFIRM2, typeof(FailConfirmPopup) },
			{ POPUP_TYPE.FAIL_CONFIRM3, typeof(FailConfirmPopup) },
			{ POPUP_TYPE.FAIL_CONFIRM4, typeof(FailConfirmPopup) },
			{ POPUP_TYPE.LANGUAGES, typeof(LanguagePopup) },
			{ POPUP_TYPE.OPTION2, typeof(OptionPopup) },
			{ POPUP_TYPE.DEBRIEF, typeof(DebriefMessagePopup) },
			{ POPUP_TYPE.COMMING_SOON, typeof(CommingSoonPopup) },
			{ POPUP_TYPE.FEEDBACK, typeof(CommingSoonPopup) },
			{ POPUP_TYPE.MAIL, typeof(MailPopup) },
			{ POPUP_TYPE.BONUS, typeof(BonusMessagePopup) },
			{ POPUP_TYPE.SHOP, typeof(ShopPopup) },
			{ POPUP_TYPE.NO_MOVE_MSG, typeof(NoMoveMessagePopup) },
			{ POPUP_TYPE.THANKS_DUDE, typeof(CommingSoonPopup) },
			{ POPUP_TYPE.TEST_STOREKIT, typeof(TestStoreKitPopup) },
			{ POPUP_TYPE.ASK_PASSPORT, typeof(AskPassportPopup) },
			{ POPUP_TYPE.UNLOCK_BOOSTER, typeof(UnlockBoosterPopup) },
			{ POPUP_TYPE.CONFIRM_BUY_CHARM, typeof(ConfirmBuyCharmPopup) },
			{ POPUP_TYPE.BRIEF_IN_GAME, typeof(BriefPopup) },
			{ POPUP_TYPE.BOOSTER_FLY_IN, typeof(BoosterFlyInPopup) },
		};

		const float MessageShowTime = 2f;	// BRIEF_MSG, DEBRIEF, BONUS, NO_MOVE_MSG stay this long

		static Transform[] PopupPrefabs()
		{
			// Names sizes the array to the largest value + 1, so each prefab sits at (int)type
			// even when values have gaps.
			Transform[] prefabs = new Transform[Names(typeof(POPUP_TYPE)).Length];
			foreach (POPUP_TYPE type in Enum.GetValues(typeof(POPUP_TYPE)))
			{
				// OPTION2 is made with Child, not Placeholder, for the reason given under the
				// OPTION case.
				Transform prefab = type == POPUP_TYPE.OPTION2 ? Child(assets, type.ToString()).transform : Prefab(type.ToString());
				// Every POPUP_TYPE value needs an entry in popupClasses, or this indexer throws
				// KeyNotFoundException.
				Component popup = prefab.gameObject.AddComponent(popupClasses[type]);
				// Child returns the node the placeholder already made, or makes a plain one.
				GameObject node = Child(prefab.gameObject, "TransformNode");
				switch (type)
				{
				case POPUP_TYPE.BRIEF:
				case POPUP_TYPE.BRIEF_IN_GAME:
					((BriefPopup)popup).IsInGame = type == POPUP_TYPE.BRIEF_IN_GAME;
					// BriefPopup reads the info button's sprite before the button has made it
					Child(Child(Child(node, "ButtonInfo"), "Anim"), "Sprite").AddComponent<tk2dSprite>();
					break;
				case POPUP_TYPE.OPTION:
				case POPUP_TYPE.OPTION2:
					// OPTION (map and game) has a Quit button; OPTION2 (title) has the Language button and no
					// Quit button: OptionPopup tells them apart by FindChild("ButtonQuit") == null, so OPTION2's
					// node is a plain object holding its children, not a placeholder
					if (type == POPUP_TYPE.OPTION2)
					{
						node.AddComponent<Animation>();
						Placeholder("Title", node).transform.localPosition = new Vector3(0, 400, 0);
						Placeholder("ButtonClose", node).transform.localPosition = new Vector3(200, 300, 0);
						Placeholder("TextMusic", node).transform.localPosition = new Vector3(-200, 200, 0);
						Placeholder("TextSound", node).transform.localPosition = new Vector3(-200, 0, 0);
						Placeholder("ButtonHow", node).transform.localPosition = new Vector3(-100, -200, 0);
						Placeholder("ButtonLanguage", node).transform.localPosition = new Vector3(-100, -400, 0);
					}
					foreach (string row in new[] { "TextMusic", "TextSound" })
						Child(Child(Child(node, row), "Switch"), "Slide").AddComponent<Switch>();
					break;
				case POPUP_TYPE.SUMMARY_WIN:
					for (int i = 1; i <= 3; i++)
						Child(Child(Child(node, "StarGrp"), "Star" + i), "Sprite").AddComponent<tk2dSprite>();
					break;
				case POPUP_TYPE.HOW_TO_PLAY:
					((HowToPlayPopup)popup).ContentList = new Transform[] { Prefab("HowToPlayPage1"), Prefab("HowToPlayPage2"), Prefab("HowToPlayPage3") };
					break;
				case POPUP_TYPE.BRIEF_MSG:
					((BriefMessagePopup)popup).ShowTime = MessageShowTime;
					break;
				case POPUP_TYPE.DEBRIEF:
					((DebriefMessagePopup)popup).ShowTime = MessageShowTime;
					break;
				case POPUP_TYPE.BONUS:
					((BonusMessagePopup)popup).ShowTime = MessageShowTime;
					break;
				case POPUP_TYPE.NO_MOVE_MSG:
					((NoMoveMessagePopup)popup).ShowTime = MessageShowTime;
					break;
				}
				prefabs[(int)type] = prefab;
			}
			return prefabs;
		}

		// One cube prefab per CubeType: CubeAnim on the root with the two AudioSources it plays on, and the
		// "Sprite" child with its tk2dSprite (the code reaches it by GetComponentInChildren).
		static void SetUpCubeManager(CubeManager cubes)
		{
			// There is one prefab per index of CubeType. Gaps in the enum get prefabs named
			// "Unused" plus the index.
			string[] names = Names(typeof(CubeType));
			cubes.cubePrefabs = new Transform[names.Length];
			for (int i = 0; i < names.Length; i++)
			{
				Transform cube = Prefab(names[i]);
				cube.gameObject.AddComponent<AudioSource>();
				cube.gameObject.AddComponent<AudioSource>();
				Child(cube.gameObject, "Sprite").AddComponent<tk2dSprite>();
				cube.gameObject.AddComponent<CubeAnim>();
				cubes.cubePrefabs[i] = cube;
			}
		}

		// ---------------------------------------------------------------- scenes

		static void RegisterScenes()
		{
			// These two scenes need only their class on the root.
			EngineHost.RegisterScene("WelcomeScreen", () => Open(SceneRoot(), typeof(WelcomeScreen)));
			EngineHost.RegisterScene("MainMenu", () => Open(SceneRoot(), typeof(MainMenu)));
			EngineHost.RegisterScene("InGameLoaderScreen", BuildInGameLoaderScreen);
			EngineHost.RegisterScene("LevelSelect", BuildLevelSelect);
			EngineHost.RegisterScene("GameScreen", BuildGameScreen);
		}

		// A scene's root: "Camera" with an orthographic camera; the screen's (0,0) is at its position.
		// It is built inactive and opened (Open) once its inspector fields are set.
		static GameObject SceneRoot()
		{
			GameObject root = new GameObject("Camera");
			// Unity runs Awake on a component added to an inactive object only once the object is
			// activated, so the scene class sees the fields set between SceneRoot and Open.
			root.SetActive(false);
			// The camera looks along +z, so z -100 keeps objects at z 0 and z 10 in front of it.
			root.transform.position = new Vector3(0, 0, -100);
			root.AddComponent<Camera>();
			return root;
		}

		static void Open(GameObject root, Type sceneClass)
		{
			root.AddComponent(sceneClass);
			root.SetActive(true);
		}

		static void BuildInGameLoaderScreen()
		{
			GameObject root = SceneRoot();
			Placeholder("ButtonContinue", root).transform.localPosition = new Vector3(320, 200, 0);
			Placeholder("LoadingText", root).transform.localPosition = new Vector3(320, 480, 0);
			Open(root, typeof(InGameLoaderScreen));
		}

		static void BuildLevelSelect()
		{
			GameObject root = SceneRoot();

			// the map: one chapter per border level, its levels in a zigzag going up, then its gate
			GameObject map = Child(root, "Map");
			// Levels step up by 90, each gate sits 90 above its chapter's last level, and the next
			// chapter starts 120 above the gate. For example, levels 1 to 4 sit at y 150, 240, 330
			// and 420, and the gate at 510; the next chapter starts at 630.
			float y = 150;
			int first = 1;
			List<BorderLevel> borders = LevelDataManager.GetBorderLevelList();
			for (int c = 1; c <= borders.Count; c++)
			{
				GameObject chapter = Child(map, "Chapter" + c);
				int startY = (int)y;
				for (int level = first; level <= borders[c - 1].level; level++)
				{
					// The x position cycles 160, 260, 360, 460 by level number, so level 5 returns
					// to 160.
					LevelButton(chapter, "Level" + level, new Vector3(160 + ((level - 1) % 4) * 100, y, 0));
					y += 90;
				}
				// The gate's button is Level10000 + chapter; LookMap uses the 10000 bound to tell
				// gates from levels.
				LevelButton(chapter, "Level" + (10000 + c), new Vector3(320, y, 0));
				y += 120;
				// Island2 sits at the gate's height. The z of 10 places both islands behind the
				// buttons.
				Placeholder("Island1", chapter).transform.localPosition = new Vector3(100, startY, 10);
				Placeholder("Island2", chapter).transform.localPosition = new Vector3(540, y - 120, 10);
				Child(chapter, "Focus1").transform.localPosition = new Vector3(0, startY, 0);
				Child(chapter, "Focus2").transform.localPosition = new Vector3(640, y, 0);
				// The next chapter begins after this border level, so the border list has to be in
				// ascending order.
				first = borders[c - 1].level + 1;
			}
			Placeholder("UserInd", map);
			map.AddComponent<Transition>().XMLFile = "";	// LevelSelect moves the map through it

			// the heart panel holds one heart per slot (LevelSelect walks them by index)
			GameObject topGUI = Placeholder("TopGUI", root);
			GameObject hearts = Child(Child(Child(topGUI, "Anim"), "HeartPanel"), "HeartGrp");
			// There are as many hearts as the larger of the two slot counts, so either count can
			// be walked by index.
			for (int i = 1; i <= Math.Max(GameConfig.inst.TicketSlot, GameConfig.inst.ExtraTicketSlot); i++)
				Placeholder("Heart" + i, hearts).transform.localPosition = new Vector3(i * 40, 0, 0);
			Placeholder("BotGUI", root);

			LevelSelect scene = root.AddComponent<LevelSelect>();
			scene.ZoomDefault = 1f;
			scene.ZoomMax = 1.6f;
			scene.ZoomMin = 0.6f;
			scene.ZoomSensitivity = 1f;
			scene.ZoomFriction = 5f;
			scene.MoveFriction = 5f;
			scene.Reflect = 300f;
			scene.ChapterShowingTime = 2f;
			scene.IndicatorMovingTime = 1f;
			scene.HiddingColor = new Color(0.3f, 0.3f, 0.3f, 1f);
			// the map's extent, and how far its corner may move (half a screen past each side)
			scene.MapBoundLowerLeft = new Vector2(0, 0);
			// The map's top edge is the final y, i.e. above the last gate's step.
			scene.MapBoundUpperRight = new Vector2(Main.BASE_WIDTH, y);
			scene.MoveLowerLeft = new Vector2(-Main.BASE_WIDTH / 2, -Main.BASE_HEIGHT / 2);
			scene.MoveUpperRight = new Vector2(Main.BASE_WIDTH / 2, y - Main.BASE_HEIGHT / 2);
			root.SetActive(true);
		}

		static void LevelButton(GameObject chapter, string name, Vector3 position)
		{
			GameObject button = Placeholder(name, chapter);
			button.transform.localPosition = position;
			button.AddComponent<ButtonWithStar>();
		}

		static void BuildGameScreen()
		{
			GameObject root = SceneRoot();

			GUIManager gui = Placeholder("GUIManager", root).AddComponent<GUIManager>();
			// These are Blender1 to Blender4.
			gui.blenderPrefabs = Prefabs("Blender", "1", "2", "3", "4");
			gui.noMovePrefab = Prefab("NoMove");
			gui.blinkingBarColor = Color.red;
			// the star marks' unlit colour (the prefab's); the game lights them white as the score passes
			gui.transform.FindChild("BottomGUI").FindChild("Anim").FindChild("Gauge2").FindChild("RankStar1")
				.GetComponent<tk2dSprite>().color = new Color(0.5f, 0.5f, 0.5f, 1f);

			// the board's layers (found by GameObject.Find) and its pools, each at the origin of the layer it serves
			GameObject elements = Placeholder("GameScreenElements", root);
			// GameObject.Find looks these names up exactly, numeric prefixes included. NewChild
			// always makes a fresh object.
			NewChild(NewChild(elements, "1_BoardTile"), "TilePool").AddComponent<SpawnPool>();
			NewChild(elements, "3_Cubes");
			NewChild(elements, "4_Bombs");
			NewChild(NewChild(elements, "6_Consequence"), "ConsequencePool").AddComponent<SpawnPool>();
			NewChild(NewChild(elements, "05_LinePath"), "LinePath").AddComponent<SpawnPool>();
			BoardManager board = elements.AddComponent<BoardManager>();
			board.TilePrefab = new Transform[] { Tile("TileNormal"), Tile("TileBlank") };
			// The empty prefix names each prefab exactly as its enum value, at the value's index.
			board.CubePrefab = Prefabs("", typeof(BoardManager.CubePrefabIndex));
			board.ObstaclePrefab = Prefabs("", typeof(BoardManager.ObstaclePrefabIndex));
			board.PortalPrefab = Prefabs("", typeof(BoardManager.PortalPrefabIndex));
			board.LinePrefab = Prefab("Line");
			board.LineAnchorPrefab = Prefab("LineAnchor");
			board.ConsequencePrefab = Prefab("Consequence");

			GameSceeneManager scene = root.AddComponent<GameSceeneManager>();
			scene.BackgroundPrefabs = Backgrounds();
			root.SetActive(true);
		}

		// A board tile: its collider covers its own cell only (tiles are 80 apart before the board's scale).
		static Transform Tile(string name)
		{
			Transform tile = Prefab(name);
			// 80 by 80 matches the tile spacing, so a tap hits one cell only.
			tile.gameObject.AddComponent<BoxCollider>().size = new Vector3(80, 80, 1);
			return tile;
		}

		// One background prefab for each name the levels use.
		static Transform[] Backgrounds()
		{
			// Background1 is always present, even if no level names it. Duplicate names and levels
			// that fail to load are skipped.
			List<string> names = new List<string> { "Background1" };
			for (int id = 1; id <= LevelDataManager.levelCount; id++)
			{
				LevelData level = LevelDataManager.LoadLevel(id);
				if (level != null && !names.Contains(level.backgroundName))
					names.Add(level.backgroundName);
			}
			return names.Select(n => Prefab(n)).ToArray();
		}

		// ---------------------------------------------------------------- objects

		// A boot object: a GameObject named after its class, inactive until Boot opens the scene.
		static T Manager<T>() where T : Component
		{
			GameObject go = new GameObject(typeof(T).Name);
			go.SetActive(false);
			// managers keeps these for Boot, which activates them.
			managers.Add(go);
			return go.AddComponent<T>();
		}

		// The child of that name: the one there is (a placeholder makes it), else a new plain one.
		static GameObject Child(GameObject parent, string name)
		{
			// FindChild searches direct children only.
			Transform found = parent.transform.FindChild(name);
			return found != null ? found.gameObject : NewChild(parent, name);
		}

		// A new plain child at its parent's origin.
		static GameObject NewChild(GameObject parent, string name)
		{
			GameObject child = new GameObject(name);
			child.transform.parent = parent.transform;
			// Setting parent keeps the world position, so the local position and scale are reset
			// afterwards.
			child.transform.localPosition = Vector3.zero;
			child.transform.localScale = Vector3.one;
			return child;
		}

		static GameObject Placeholder(string name, GameObject parent)
		{
			GameObject go = Child(parent, name);
			EngineHost.MarkPlaceholder(go);
			return go;
		}

		static Transform Prefab(string name)
		{
			return Placeholder(name, assets).transform;
		}

		static Transform[] Prefabs(string prefix, params string[] names)
		{
			return names.Select(n => Prefab(prefix + n)).ToArray();
		}

		// One prefab per value of an enum, at the index of its value.
		static Transform[] Prefabs(string prefix, Type enumType)
		{
			return Prefabs(prefix, Names(enumType));
		}

		static AudioClip[] Clips(Type enumType)
		{
			return Names(enumType).Select(n => { AudioClip clip = new AudioClip(); clip.name = n; return clip; }).ToArray();
		}

		// The names of an enum's values, at the index of each value (so that array[(int)value] fits).
		static string[] Names(Type enumType)
		{
			// Convert.ToInt32 accepts any underlying enum type.
			int[] values = Enum.GetValues(enumType).Cast<object>().Select(Convert.ToInt32).ToArray();
			string[] names = new string[values.Max() + 1];
			foreach (object value in Enum.GetValues(enumType))
			{
				int index = Convert.ToInt32(value);
				// When two names share a value, the first one returned keeps the slot.
				if (names[index] == null)
					names[index] = value.ToString();
			}
			for (int i = 0; i < names.Length; i++)
				names[i] = names[i] ?? ("Unused" + i);
			return names;
		}
	}
}
