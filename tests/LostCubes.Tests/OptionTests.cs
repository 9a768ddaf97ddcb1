/*
 * Drives the title, map, options and tutorial through the game's own screens and checks the result
 * both on screen and in the saved GameSetting.xml. Two tests restart the game on the same data
 * directory, so what shows after the restart is what was saved. The tutorial test relies on the
 * fixed first board. SameCubesInARowAbove uses that board to find a drag the tutorial's quest must
 * refuse.
 */
using System;
using System.IO;
using System.Linq;
using LostCubesHost;
using Xunit;
using static LostCubes.Tests.Steps;

namespace LostCubes.Tests
{
	// Options, language, how to play, level info, quit and the tutorial, through the title's and the game's own screens.
	public class OptionTests
	{
		[Fact]
		public void MusicSwitchIsSavedAndKeptAfterARestart()
		{
			// Start returns the data directory it booted from, and Start(dir) later boots again
			// from those files.
			string dir = Start();
			TapMusicSwitch();
			Assert.Contains("music: MENU_MAP (off)", Game.Look());
			Assert.Contains("<musicOn>false</musicOn>", File.ReadAllText(Path.Combine(dir, "GameSetting.xml")));

			Start(dir);
			Assert.Contains("music: MENU_MAP (off)", Game.Look());

			// the switch set from the saved setting turns the music on with one tap
			TapMusicSwitch();
			// The newline right after MENU_MAP rules out " (off)", so this checks that the music
			// is on.
			Assert.Contains("music: MENU_MAP\n", Game.Look());
			Assert.Contains("<musicOn>true</musicOn>", File.ReadAllText(Path.Combine(dir, "GameSetting.xml")));
		}

		/// <summary>
		/// Opens the options from whatever screen is up and taps the music switch; each one-second
		/// wait lets the popup and the switch respond before the caller looks.
		/// </summary>
		static void TapMusicSwitch()
		{
			Game.Tap("ButtonOption");
			Game.Wait(1f);
			Game.Tap("TextMusic/Switch/Slide");
			Game.Wait(1f);
		}

		[Fact]
		public void ChoosingALanguageSavesItAndReTextsTheOpenPopups()
		{
			string dir = NewDataDir();
			// Written before the boot, so the game starts in da-DK and the option popup's title
			// shows in that language.
			File.WriteAllText(Path.Combine(dir, "GameSetting.xml"),
				"<GameSetting><languageCode>da-DK</languageCode><soundOn>true</soundOn><musicOn>true</musicOn></GameSetting>");
			Start(dir);
			Game.Tap("ButtonOption");
			Game.Wait(1f);
			Assert.Contains("popup OPTION2: \"INDSTILLINGER\"", Game.Look());

			Game.Tap("ButtonLanguage");
			Game.Wait(1f);
			Game.Tap("Button1");
			Game.Wait(1f);
			string screen = Game.Look();
			// Both the open popup and the title screen's Play button are re-texted, and en-US is
			// written back to the settings file.
			Assert.Contains("popup OPTION2: \"OPTIONS\" \"MUSIC:\"", screen);
			Assert.Contains("ButtonPlay[PLAY]", screen);
			Assert.Contains("<languageCode>en-US</languageCode>", File.ReadAllText(Path.Combine(dir, "GameSetting.xml")));
		}

		[Fact]
		public void TutorialQuestRefusesOtherTilesAndGoesOnAfterItsDestroy()
		{
			Start();
			Game.Tap("ButtonPlay");
			Game.WaitLoaded();
			Game.Wait(3f);
			Game.Tap("ButtonNext");
			Game.Wait(4f);
			string screen = Game.Look();
			// After Next, the quest takes only the three tiles of row 8 until its cube-destroy
			// step.
			Assert.Contains("accepts: Tile38 Tile48 Tile58 until CubeDestroy3", screen);

			// A match elsewhere is refused: no move is used and the quest still waits.
			Game.Drag(SameCubesInARowAbove(8));
			Game.Wait(1f);
			screen = Game.Look();
			Assert.Contains("moves 10 (used 0)", screen);
			Assert.Contains("until CubeDestroy3", screen);

			// The accepted tiles as "x,y" coordinates; the move counts (10 to 9) and the quest
			// gives way to the tutorial's message.
			Game.Drag("3,8", "4,8", "5,8");
			Game.Wait(2f);
			screen = Game.Look();
			Assert.Contains("moves 9 (used 1)", screen);
			Assert.DoesNotContain("accepts:", screen);
			Assert.Contains("tutorial: \"NICE!", screen);
		}

		[Fact]
		public void HowToPlayPagesThroughItsContentAndInfoExplainsTheLevelsObjective()
		{
			ToMap(3);
			Game.Tap("ButtonOption");
			Game.Wait(1f);
			Game.Tap("ButtonHow");
			Game.Wait(1f);
			Assert.Equal("HOW_TO_PLAY", TopPopup());
			// Each Next hides the page before and shows the next; on the last page Next reads OK
			// and returns to OPTION.
			for (int page = 2; page <= 3; page++)
			{
				Game.Tap("ButtonNext");
				Game.Wait(0.5f);
				Assert.Null(Game.FindLive("HowToPlayPage" + (page - 1)));
				Assert.NotNull(Game.FindLive("HowToPlayPage" + page));
			}
			Assert.Contains("ButtonNext[OK]", Game.Look());
			Game.Tap("ButtonNext");
			Game.Wait(1f);
			Assert.Equal("OPTION", TopPopup());
			Game.Tap("ButtonClose");
			WaitFor(() => PopupManager.inst.IsClean());

			// level 2: a score within 60 s, passed before with 2000
			Game.Tap("Level2");
			Game.Wait(1f);
			Game.Tap("ButtonInfo");
			Game.Wait(1f);
			Assert.Contains("popup INFO: \"PLAY LIKE THIS\" \"THIS IS A SCORE LEVEL\" \"REACH 2,000 SCORE WITHIN THE TIME LIMIT TO COMPLETE THIS LEVEL\"", Game.Look());
			Game.Tap("ButtonClose");
			Game.Wait(1f);
			Assert.Equal("BRIEF", TopPopup());
		}

		[Fact]
		public void QuitInTheMapsOptionsGoesBackToTheTitle()
		{
			ToMap(2);
			Game.Tap("ButtonOption");
			Game.Wait(1f);
			Game.Tap("ButtonQuit");
			Game.WaitLoaded();
			Game.Wait(1f);
			Assert.Contains("scene: WelcomeScreen", Game.Look());
			Assert.Equal("WELCOME", TopPopup());
		}

		// Three same cubes side by side in a board row above `row`.
		static string[] SameCubesInARowAbove(int row)
		{
			string[,] cells = Board();
			// Scans rows 0 to row-1 from the top, with x+2 < 9 so the triple fits a nine-wide row.
			// It returns the first match, so equal cells at y=2, x=4..6 give "4,2", "5,2", "6,2".
			for (int y = 0; y < row; y++)
				for (int x = 0; x + 2 < 9; x++)
				{
					if (cells[y, x] == cells[y, x + 1] && cells[y, x] == cells[y, x + 2])
						return Enumerable.Range(x, 3).Select(i => i + "," + y).ToArray();
				}
			// Without a triple there is no refused drag to try, so the test stops here.
			throw new InvalidOperationException("no three same cubes in a row on the board");
		}
	}
}
