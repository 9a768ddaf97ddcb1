using System.Collections.Generic;
using System.Linq;
using GameScene;
using GameScene.Utils.Board;
using LostCubesHost;
using Xunit;
using static LostCubes.Tests.Steps;

namespace LostCubes.Tests
{
	// The board (issue 6) and its bombs (issue 7), played from the map on the game screen, in level 7 (20 moves,
	// stars at 800/1600/2400) on these boards.
	// Boards (no comments possible in them: BoardDataFilesUtil reads child nodes by index):
	// - BoardPaths: a no-move filler (apple/peach and coconut/grape rows) with three mangos in column 1,
	//   a caged lemon and two lemons in row 1, four strawberries in row 7, a wall over three mangos in column 7.
	// - BoardBombs: the same filler; mangos (which never drop in) for the H bomb (row 8, a blast block at 7,8),
	//   the V bomb (column 8 rows 1-4, 7,5 7,6), the surround bomb (2,3 3,3 4,3 5,4, 6,5 6,6) and the colour
	//   bomb (row 1, 0-7); a strawberry HBomb with two strawberries and a lemon VBomb in row 6 (the chain);
	//   a peach HBomb and a grape VBomb at 5,2 6,2 (the combo).
	// - BoardBlastGel: apples and mangos only, walls over columns 0-2 (nothing drops into 0,1 1,1 2,1); three mangos
	//   in row 1 over a DoubleGel at 1,1 with a mango surround bomb below (1,2 2,2 3,2); a colour bomb and an apple
	//   surround bomb at 7,2 8,2; a mango HBomb and surround bomb at 4,5 5,5 over a DoubleGel at 5,6.
	// Fruits and bombs score 60 (CubesConfig.xml); GameConfig's multiplier is x1 for 3, x1.5 for 4, x3 for 8.
	public class BoardTests
	{
		/// <summary>
		/// Cells of column x from row fromY down to row 8, joined by spaces. Board() is indexed [y,
		/// x], while Move and Drag take "x,y". With fromY 5 this gives rows 5 to 8, four cells.
		/// </summary>
		static string Column(string[,] cells, int x, int fromY = 0)
		{
			return string.Join(" ", Enumerable.Range(fromY, 9 - fromY).Select(y => cells[y, x]));
		}

		static string Hud(string path)
		{
			// This reads text, the value last set, not ShownText, so a HUD that sets its text
			// without a Commit still passes.
			return Game.FindLive(path).GetComponent<tk2dTextMesh>().text;
		}

		// ---------------------------------------------------------------- issue 6: the board

		[Fact]
		public void ThreeSameCubesClearScoreUseAMoveAndTheColumnRefills()
		{
			ToMap(7);
			BoardManager board = Play(7, "BoardPaths");
			string[,] before = Board();

			Move("1,2", "1,3", "1,4");

			string[,] after = Board();
			Assert.Equal(180, board.Score);		// 3 x 60 x1
			Assert.Equal(19f, board.GameConstraint);
			Assert.Equal(1, board.MoveUsed);
			Assert.Equal(before[0, 1] + " " + before[1, 1], after[3, 1] + " " + after[4, 1]);	// the two above fell by three
			Assert.DoesNotContain("Ma", Column(after, 1));
			Assert.DoesNotContain("--", Column(after, 1));
			// Rows 5 to 8, below the cleared cells, do not move.
			Assert.Equal(Column(before, 1, 5), Column(after, 1, 5));
			Assert.Equal("180", Hud("Gauge2/Text"));
			Assert.Equal("19", Hud("Gauge1/Text"));
		}

		[Fact]
		public void PathsOfTwoOfMixedColoursOrFromACageAreCancelledAndDrawingBackTrims()
		{
			ToMap(7);
			BoardManager board = Play(7, "BoardPaths");
			string[,] before = Board();

			Move("5,1", "6,1");				// two lemons
			Move("5,1", "6,1", "7,1");		// two lemons and a grape
			Move("4,1", "5,1", "6,1");		// from the caged lemon
			Assert.Equal(before, Board());
			Assert.Equal(0, board.Score);
			Assert.Equal(20f, board.GameConstraint);

			Move("0,7", "1,7", "2,7", "3,7", "2,7");	// four strawberries, back to the third
			string[,] after = Board();
			Assert.Equal(180, board.Score);	// three cleared, no bomb made
			// 3,7, drawn back off the path, keeps its strawberry.
			Assert.Equal(" St ", after[7, 3]);
			// A bomb shows its kind at index 1 of a cell (h, v or s) and its colour's initial at
			// index 2, as in " hM ".
			Assert.DoesNotContain(after.Cast<string>(), c => c[1] == 'h' || c[1] == 'v' || c[1] == 's');
		}

		[Fact]
		public void CellsUnderAWallAreFilledByDiagonalSlides()
		{
			ToMap(7);
			Play(7, "BoardPaths");

			Move("7,5", "7,6", "7,7");

			string[,] after = Board();
			Assert.Equal(" ## ", after[4, 7]);
			Assert.Equal(" Pe ", after[8, 7]);
			// Nothing falls straight through the wall at 4,7, so rows 5 to 8 can only have been
			// filled by slides from the neighbouring columns.
			Assert.DoesNotContain("-", Column(after, 7, 5));
			Assert.DoesNotContain("Ma", Column(after, 7, 5));
		}

		[Fact]
		public void ABoardWithNoMoveIsShuffledUntilItHasOne()
		{
			ToMap(7);
			Play(7, "BoardNoMove");

			string[,] cells = Board();
			Assert.True(HasGroupOfThree(cells), "no group of three after the shuffle");

			// shuffled once, not again while it shuffles: a cube a tile; after 5 s idle a hint shows
			Game.Wait(6f);
			Assert.Equal(81, CubeManager.inst.cubeList.Count);
			Assert.Contains(CubeManager.inst.cubeList, c => c.SceneObject.GetComponent<CubeAnim>().animState == ANIM_STATE.HINT);
		}

		/// <summary>
		/// True if any 8-connected group of equal cell strings has three or more cells. A caged
		/// cell or a bomb differs from a plain fruit of its colour, so it joins no plain group.
		/// </summary>
		static bool HasGroupOfThree(string[,] cells)
		{
			bool[,] seen = new bool[9, 9];
			for (int y = 0; y < 9; y++)
				for (int x = 0; x < 9; x++)
				{
					// A cell already counted in an earlier group starts no new one.
					if (seen[y, x])
						continue;
					int size = 0;
					Stack<int[]> open = new Stack<int[]>();
					open.Push(new[] { x, y });
					// Cells are marked when pushed, so no cell is counted twice in a group.
					seen[y, x] = true;
					while (open.Count > 0)
					{
						int[] p = open.Pop();
						size++;
						// Diagonal cells count as neighbours, as paths may run diagonally (5,4 to
						// 6,5).
						for (int dx = -1; dx <= 1; dx++)
							for (int dy = -1; dy <= 1; dy++)
							{
								int nx = p[0] + dx, ny = p[1] + dy;
								if (nx >= 0 && nx < 9 && ny >= 0 && ny < 9 && !seen[ny, nx] && cells[ny, nx] == cells[y, x])
								{
									seen[ny, nx] = true;
									open.Push(new[] { nx, ny });
								}
							}
					}
					if (size >= 3)
						return true;
				}
			return false;
		}

		[Fact]
		public void AfterFiveIdleSecondsAGroupOfOneColourHints()
		{
			ToMap(7);
			Play(7, "BoardPaths");

			Game.Drag("0,7", "1,7", "2,7");	// the idle time counts from when the board has settled
			Game.Wait(2f);
			Assert.Empty(Hinting());
			// Seven seconds after the drag leave room for the board to settle and then for five
			// idle seconds.
			Game.Wait(5f);
			List<CubeType> hinting = Hinting();
			Assert.True(hinting.Count >= 3, "hinting cubes: " + hinting.Count);
			// The hint shows one group: every hinting cube has the same type.
			Assert.Single(hinting.Distinct());
		}

		static List<CubeType> Hinting()
		{
			return CubeManager.inst.cubeList.Where(c => c.SceneObject != null && c.SceneObject.GetComponent<CubeAnim>().animState == ANIM_STATE.HINT)
				.Select(c => c.Type).ToList();
		}

		[Fact]
		public void ATimedLevelsClockCountsDownOnTheHud()
		{
			ToMap(2);
			BoardManager board = Play(2, "BoardPaths");		// level 2: TimeAttack, 60 s

			string shown = Hud("Gauge1/Text");
			float left = board.GameConstraint;
			Game.Wait(10f);
			// The tolerance allows for frame steps in the host's clock.
			Assert.InRange(left - board.GameConstraint, 9.9f, 10.1f);
			string now = Hud("Gauge1/Text");
			Assert.NotEqual(shown, now);
			Assert.StartsWith("00:", now);
			// The shown seconds may exceed the time left by up to one (49.4 s left may show 49 or
			// 50). The "00:" prefix holds only because under a minute is left.
			Assert.InRange(int.Parse(now.Substring(3)) - board.GameConstraint, -0.1f, 1.1f);
		}

		// ---------------------------------------------------------------- issue 7: bombs

		[Fact]
		public void AHorizontalPathOfFourMakesAnHBombThatFiresItsRowUpToABlastBlock()
		{
			ToMap(7);
			BoardManager board = Play(7, "BoardBombs");

			Move("0,8", "1,8", "2,8", "3,8");
			Assert.Equal(360, board.Score);		// 4 x 60 x1.5
			string[,] made = Board();
			// A bomb is made on the path's last cell, here 3,8. Likewise the V bomb lands at 8,4,
			// the surround bomb at 5,4 and the colour bomb at 7,1.
			Assert.Equal(" hM ", made[8, 3]);

			Move("3,8", "4,8", "5,8");
			string[,] fired = Board();
			// path: bomb 60 + 2 x 60; blast: three fruits and a fruit beyond the path (4 x 60) and the blast block (100)
			Assert.Equal(360 + 520, board.Score);
			Assert.Equal(Column(made, 8), Column(fired, 8));		// behind the blast block
			// 7,8 was blasted, so the cube at 7,7 fell one cell into it.
			Assert.Equal(made[7, 7], fired[8, 7]);
		}

		[Fact]
		public void AVerticalPathOfFourMakesAVBombThatFiresItsColumn()
		{
			ToMap(7);
			BoardManager board = Play(7, "BoardBombs");

			Move("8,1", "8,2", "8,3", "8,4");
			Assert.Equal(360, board.Score);
			string[,] made = Board();
			Assert.Equal(" vM ", made[4, 8]);

			Move("8,4", "7,5", "7,6");
			string[,] fired = Board();
			Assert.Equal(360 + 180 + 8 * 60, board.Score);		// path, then the other eight of the column
			// Column 7 is left out because the path took 7,5 and 7,6 from it.
			for (int x = 0; x < 7; x++)
				Assert.Equal(Column(made, x), Column(fired, x));
		}

		[Fact]
		public void APathEndingDiagonallyMakesASurroundBombThatFiresItsThreeByThree()
		{
			ToMap(7);
			BoardManager board = Play(7, "BoardBombs");

			Move("2,3", "3,3", "4,3", "5,4");
			Assert.Equal(360, board.Score);
			string[,] made = Board();
			Assert.Equal(" sM ", made[4, 5]);

			Move("5,4", "6,5", "6,6");
			string[,] fired = Board();
			// bomb 60, the last fruit 60, the seven other cubes of the 3 x 3 (7 x 60); the path's fruit
			// inside the 3 x 3 is left to the blast (TileNoneScoreList) and gone before it comes
			Assert.Equal(360 + 540, board.Score);
			// Columns 4 to 6 are left out. They hold the 3 x 3 about the bomb at 5,4 and the
			// path's 6,5 and 6,6.
			foreach (int x in new[] { 0, 1, 2, 3, 7, 8 })
				Assert.Equal(Column(made, x), Column(fired, x));
			Assert.Equal(made[2, 5] + " " + made[2, 6], fired[5, 5] + " " + fired[6, 6]);	// the bombs above fell three and four
		}

		[Fact]
		public void ASurroundBombBlastsTheGelOfAnEmptyTileNextToIt()
		{
			ToMap(7);
			Play(7, "BoardBlastGel");

			Move("0,1", "1,1", "2,1");
			Assert.Equal(" --.", Board()[1, 1]);	// DoubleGel -> Gel, and nothing drops in
			Move("1,2", "2,2", "3,2");
			// The surround bomb's blast takes the last Gel of 1,1, though no cube stands on it.
			Assert.Equal(" -- ", Board()[1, 1]);
		}

		[Fact]
		public void APathOfEightMakesAColorBombThatFiresEveryCubeOfItsColour()
		{
			ToMap(7);
			BoardManager board = Play(7, "BoardBombs");

			Move("0,1", "1,1", "2,1", "3,1", "4,1", "5,1", "6,1", "7,1");
			Assert.Equal(1440, board.Score);		// 8 x 60 x3
			Assert.Equal(" CB ", Board()[1, 7]);

			Move("7,1", "8,1", "8,2");
			// path 60 + 2 x 60, then the sixteen other mangos on the board (mangos never drop in)
			Assert.Equal(1440 + 180 + 16 * 60, board.Score);
			Assert.DoesNotContain(Board().Cast<string>(), c => c.Contains("Ma") || c[2] == 'M');
		}

		[Fact]
		public void TwoBombsDrawnTogetherCombineIntoACrossBomb()
		{
			ToMap(7);
			BoardManager board = Play(7, "BoardBombs");
			string[,] before = Board();

			Move("5,2", "6,2");		// a peach HBomb and a grape VBomb: row 2 and column 6
			string[,] after = Board();
			// Row 2 and column 6 share 6,2, so together they hold 9 + 9 - 1 = 17 cells. Less the
			// two bombs, 15 others score.
			Assert.Equal(2 * 60 + 15 * 60, board.Score);
			// The combo uses one move.
			Assert.Equal(19f, board.GameConstraint);
			// Rows are compared from 3 down: row 2 was cleared, so rows 0 and 1 fell into rows 1
			// and 2.
			foreach (int x in new[] { 0, 1, 2, 3, 4, 5, 7, 8 })
				Assert.Equal(Column(before, x, 3), Column(after, x, 3));
			Assert.Equal(before[1, 0], after[2, 0]);		// row 1 fell into the cleared row
		}

		[Fact]
		public void AGrandCrossBlastsTheTilesNextToItOnce()
		{
			ToMap(7);
			Play(7, "BoardBlastGel");

			Move("4,5", "5,5");		// an HBomb and a surround bomb: the cross and the 3 x 3 about 5,5
			// Hit by both the cross and the 3 x 3, the DoubleGel loses only one layer and keeps a
			// Gel.
			Assert.EndsWith(".", Board()[6, 5]);		// DoubleGel -> Gel
		}

		[Fact]
		public void AColourBombWithASurroundBombOfItsNeighboursColourFiresASecondColourOfTheBoard()
		{
			ToMap(7);
			Play(7, "BoardBlastGel");

			Move("7,2", "8,2");		// apples, then the only other colour: mangos (which never drop in)
			Assert.DoesNotContain(Board().Cast<string>(), c => c.Contains("Ma") || c[2] == 'M');
		}

		[Fact]
		public void ABombInABlastFiresInTurnWhileTheBoardTakesNoInput()
		{
			ToMap(7);
			BoardManager board = Play(7, "BoardBombs");

			Game.Drag("0,6", "1,6", "2,6");		// a strawberry HBomb fires row 6 with the lemon VBomb in it
			bool locked = false;
			// This allows up to ten frames for the blasts to start. The lock must be seen before
			// the second drag is tried.
			for (int i = 0; i < 10 && !locked; i++)
			{
				Game.Frame();
				locked = board.CurrentState == BoardManager.BoardState.LockInputState;
			}
			Assert.True(locked);
			Game.Drag("0,8", "1,8", "2,8", "3,8");	// refused while the blasts run
			Game.Wait(4f);

			// path: bomb 60 + 2 x 60; row 6: six others (6 x 60); column 4: eight others (8 x 60)
			Assert.Equal(180 + 360 + 480, board.Score);
			// One move only: the drag refused during the blasts took none.
			Assert.Equal(19f, board.GameConstraint);
			Assert.Equal(BoardManager.BoardState.PlayState, board.CurrentState);
		}
	}
}
