// What a player would see, as plain text: the scene, the music, the popups (top first) with their texts
// and buttons, the alert, the tutorial, and on the map or the game screen what their HUD shows.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using GameScene;
using GameScene.Data.Board;
using GameScene.Data.GameObject.Cubes;
using GameScene.Utils.Board;
using UnityEngine;

namespace LostCubesHost
{
	public static partial class Game
	{
		/// <summary>
		/// Builds one line per item, in a fixed order: scene, music, each popup, the ads loader,
		/// the alert, the last opened URL, the tutorial, and then the map or game HUD lines.
		/// </summary>
		public static string Look()
		{
			StringBuilder sb = new StringBuilder();
			GameObject root = SceneManager.inst.currentScene;
			// The scene's name is the class of the first BaseScene on the current root, or "none"
			// while there is no root.
			BaseScene scene = root != null ? root.GetComponents<BaseScene>().FirstOrDefault() : null;
			sb.Append("scene: ").Append(scene != null ? scene.GetType().Name : "none");
			// While a load is under way, the scene being loaded is shown after the class of the
			// scene still on screen.
			if (SceneManager.inst.state != SceneManager.ScenceState.Normal)
				sb.Append(" (loading ").Append(SceneManager.inst.currentSceneName).Append(")");
			sb.AppendLine();

			AudioSource music = AudioManager.inst.audioSourceBGM;
			sb.Append("music: ").Append(music.isPlaying && music.clip != null ? music.clip.name : "none");
			// A clip that plays at volume zero still shows its name, marked "(off)".
			if (music.isPlaying && music.volume == 0)
				sb.Append(" (off)");
			sb.AppendLine();

			foreach (BasePopup popup in Popups())
				sb.Append("popup ").Append(BaseName(popup.name)).Append(": ").AppendLine(Describe(popup.gameObject));
			GameObject adsLoader = FindLive("AdsLoader");
			if (adsLoader != null)
				sb.Append("loader: ").AppendLine(Describe(adsLoader));

			string[] alert = EtceteraAndroid.ShownAlert;
			if (alert != null)
			{
				// Element 0 is printed as it is and element 1 in quotes. Every element from index
				// 2 on is a button, so the array needs at least two elements.
				sb.Append("alert: ").Append(alert[0]).Append(" \"").Append(alert[1]).Append("\" buttons:");
				for (int i = 2; i < alert.Length; i++)
					sb.Append(' ').Append(alert[i]);
				sb.AppendLine();
			}

			if (EngineHost.OpenedUrls.Count > 0)
				sb.Append("opened: ").AppendLine(EngineHost.OpenedUrls[EngineHost.OpenedUrls.Count - 1]);

			if (TutorialManager.inst != null && TutorialManager.inst.IsOn())
				sb.Append("tutorial: ").AppendLine(DescribeTutorial());

			// HUD lines appear only on the map scene or the game scene; other scenes end after the
			// tutorial line.
			if (scene is LevelSelect)
				LookMap(sb);
			else if (scene is GameSceeneManager)
				LookGame(sb);
			return sb.ToString();
		}

		// The texts under an object (outside its buttons), then its buttons with their labels.
		static string Describe(GameObject go)
		{
			List<ClickItem> buttons = go.GetComponentsInChildren<ClickItem>().ToList();
			List<string> texts = new List<string>();
			foreach (tk2dTextMesh text in go.GetComponentsInChildren<tk2dTextMesh>())
			{
				// Texts under a button are its label and are printed with the button, so they are
				// left out here, as are empty texts.
				if (text.ShownText != "" && !buttons.Any(b => IsUnder(text.transform, b.transform)))
					texts.Add("\"" + text.ShownText + "\"");
			}
			List<string> names = new List<string>();
			foreach (ClickItem button in buttons)
			{
				// The label is the first non-empty text under the button. For example, it prints
				// as ButtonClose(disabled)[OK].
				tk2dTextMesh label = button.GetComponentsInChildren<tk2dTextMesh>().FirstOrDefault(t => t.ShownText != "");
				names.Add(TapName(button.transform, buttons, go.transform) + (button.disabled ? "(disabled)" : "")
					+ (label != null ? "[" + label.ShownText + "]" : ""));
			}
			if (names.Count > 0)
				texts.Add("| buttons: " + string.Join(" ", names));
			return string.Join(" ", texts);
		}

		// The name that `tap` finds a button by: its own, or a path up to the ancestor that tells it from
		// the other buttons of the same name (BoosterPanel1/Button, TextMusic/Switch/Slide).
		static string TapName(Transform button, List<ClickItem> buttons, Transform top)
		{
			string name = BaseName(button.name);
			Transform t = button.parent;
			// The other buttons under the same top that share this base name. Each pass adds one
			// ancestor to the path and keeps only the other buttons the longer path still fits.
			// The loop stops when none are left or the top is reached, so a name can stay
			// ambiguous.
			List<Transform> same = buttons.Select(b => b.transform).Where(b => b != button && BaseName(b.name) == name).ToList();
			while (same.Count > 0 && t != null && t != top)
			{
				name = BaseName(t.name) + "/" + name;
				string[] path = name.Split('/');
				same = same.Where(b => Matches(b, path)).ToList();
				t = t.parent;
			}
			return name;
		}

		// The tutorial's texts and buttons, and in a Quest phase the board tiles it accepts (TileXY = cell X,Y).
		static string DescribeTutorial()
		{
			string s = Describe(TutorialManager.inst.gameObject);
			// Reads the private currentTutorial field by reflection. If that field is renamed,
			// GetField returns null and GetValue throws.
			FieldInfo field = typeof(TutorialManager).GetField("currentTutorial", BindingFlags.Instance | BindingFlags.NonPublic);
			Tutorial tutorial = (Tutorial)field.GetValue(TutorialManager.inst);
			TutorialPhase phase = tutorial != null ? tutorial.GetCurrentPhase() : null;
			if (phase != null && phase.PhaseType == TutorialPhaseType.Quest)
				s += " | accepts: " + string.Join(" ", phase.ValidInputList) + " until " + phase.TargetCondition;
			return s;
		}

		static void LookMap(StringBuilder sb)
		{
			UserInfo user = Main.inst.userInfo;
			Transform map = SceneManager.inst.currentScene.transform.FindChild("Map");
			sb.Append("map: gold ").Append(user.gold).Append(", hearts ").Append(user.ticket)
				.Append(", passports ").Append(user.passport)
				.Append(", zoom ").Append(map.localScale.x.ToString("0.##")).Append(" at ").Append(Math.Round(map.localPosition.x))
				.Append(',').Append(Math.Round(map.localPosition.y))
				.Append(", open:");
			// Only unlocked levels are listed. Ids from 10000 up are the chapter gates
			// (BuildLevelSelect names them 10000 + chapter); they load no level data and get no
			// stars.
			foreach (UserLevelData level in user.userLevelData.Where(l => l.unlocked))
			{
				sb.Append(" Level").Append(level.levelId);
				LevelData data = level.levelId < 10000 ? LevelDataManager.LoadLevel(level.levelId) : null;
				// Stars are shown only once the level has a score above zero.
				if (data != null && level.hiScore > 0)
					sb.Append('(').Append(user.GetLevelStar(data)).Append("*)");
			}
			sb.AppendLine();
		}

		static void LookGame(StringBuilder sb)
		{
			LevelData level = Main.inst.currentLevelData;
			BoardManager board = GameSceeneManager.boardManager;
			sb.Append("level ").Append(level.id).Append(": ").Append(level.objective).Append(", ")
				.Append(GameSceeneManager.IsRunning ? "running" : "not running").AppendLine();
			sb.Append("score ").Append(board.Score).Append(" (stars at ").Append(string.Join("/", level.scoreTarget)).Append(")");
			if (level.constraint == LevelData.CONSTRAINT.TimeAttack)
				sb.Append(", time ").Append(Math.Ceiling(board.GameConstraint));
			else
				sb.Append(", moves ").Append(board.GameConstraint);
			sb.Append(" (used ").Append(board.MoveUsed).Append(')');
			if (level.objective == LevelData.OBJECTIVE.DestroyGel)
				sb.Append(", gel cleared ").Append(board.JellyMaxCount - board.JellyCount).Append('/').Append(board.JellyMaxCount);
			// The loop stops at the shorter of the two lists, so a count mismatch prints only the
			// pairs both lists have.
			for (int i = 0; i < board.GameTarget.Count && i < level.targetNumber.Count; i++)
				sb.Append(", ").Append(level.targetType[i]).Append(' ').Append(board.GameTarget[i]).Append('/').Append(level.targetNumber[i]);
			sb.AppendLine();

			BoardData data = BoardDataOf(board);
			if (data == null)
				return;
			sb.AppendLine("board (x,y from the top left; cube, #caged, .gel :double gel; ## wall):");
			// Each row of TileList is one text line, and each cell is four characters after a
			// space.
			foreach (List<GenericBoardTileData> row in data.TileList)
			{
				sb.Append(' ');
				foreach (GenericBoardTileData tile in row)
					sb.Append(' ').Append(Cell(tile));
				sb.AppendLine();
			}
		}

		static BoardData BoardDataOf(BoardManager board)
		{
			FieldInfo field = typeof(BoardManager).GetField("boardData", BindingFlags.Instance | BindingFlags.NonPublic);
			return field.GetValue(board) as BoardData;
		}

		// The scene object of a board cell (x = column, y = row from the top), or null.
		static Transform BoardTile(int x, int y)
		{
			BoardData data = GameSceeneManager.boardManager != null ? BoardDataOf(GameSceeneManager.boardManager) : null;
			// The bounds are checked per row, so rows of different lengths are handled.
			if (data == null || y < 0 || y >= data.TileList.Count || x < 0 || x >= data.TileList[y].Count)
				return null;
			return data.TileList[y][x].TileSceneObject;
		}

		// Four characters: the cage mark, the cube's short name, the floor mark.
		static string Cell(GenericBoardTileData tile)
		{
			// Walls print as " ## ". Any other tile that is not a normal tile prints as four
			// blanks.
			if (tile is EmpthyBlockBoardTile)
				return " ## ";
			if (!(tile is NormalBoardTile))
				return "    ";
			GenericCube[] layers = tile.LayerCubeData;
			// The layers are Top for the cage, Mid for the cube and Bottom for the gel.
			string cage = layers[(int)TileLayer.Top] != null ? "#" : " ";
			string cube = layers[(int)TileLayer.Mid] != null ? Short(layers[(int)TileLayer.Mid].Type) : "--";
			string floor = " ";
			if (layers[(int)TileLayer.Bottom] != null)
				floor = layers[(int)TileLayer.Bottom].Type == CubeType.DoubleGel ? ":" : ".";
			// For example, a caged Block2 on double gel reads "#B2:".
			return cage + cube + floor;
		}

		/// <summary>
		/// This table is checked before the suffix rules in Short. Without it, LargeSurroundBomb
		/// would become "sL", and DoubleGel and DoubleColor would both become "Do".
		/// </summary>
		static readonly Dictionary<CubeType, string> shortNames = new Dictionary<CubeType, string>
		{
			{ CubeType.ColorBomb, "CB" }, { CubeType.DummyBomb, "DB" }, { CubeType.Block, "B1" }, { CubeType.Block2, "B2" },
			{ CubeType.Block3, "B3" }, { CubeType.Block4, "B4" }, { CubeType.BlastBlock, "BB" }, { CubeType.Chocolate, "Ch" },
			{ CubeType.Cage, "Ca" }, { CubeType.DoubleGel, "G2" }, { CubeType.Gel, "G1" }, { CubeType.BeachBall, "Ba" },
			{ CubeType.ChocoMaker, "CM" }, { CubeType.CrossBomb, "X+" }, { CubeType.GrandCross, "GX" },
			{ CubeType.LargeSurroundBomb, "LS" }, { CubeType.ScreenBomb, "SB" }, { CubeType.CrossColor, "XC" },
			{ CubeType.DoubleColor, "DC" },
		};

		// Two letters: a fruit by its first two (Ap Pe Co Gr St Le Ma); an H, V or surround bomb of a fruit
		// by h, v or s and the fruit's first letter (hA = AppleHBomb); the others as in the table.
		static string Short(CubeType type)
		{
			string s;
			if (shortNames.TryGetValue(type, out s))
				return s;
			string name = type.ToString();
			if (name.EndsWith("HBomb"))
				return "h" + name[0];
			if (name.EndsWith("VBomb"))
				return "v" + name[0];
			if (name.EndsWith("SurroundBomb"))
				return "s" + name[0];
			// Two letters keep each cell four characters wide.
			return name.Substring(0, 2);
		}
	}
}
