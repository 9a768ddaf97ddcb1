using System.Collections.Generic;
using System.Linq;
using GameScene;
using LostCubesHost;
using Xunit;
using static LostCubes.Tests.Steps;

namespace LostCubes.Tests
{
	// Obstacles, collect items and portals (issue 8), played on fixed boards (x = column, y = row from the top).
	// BoardObstacles: bottom left Apple on DoubleGel (0,8), caged Apple (1,8), Apple on Gel (2,8), Apple (3,7);
	// a Chocolate at (1,7) above the cage; a BeachBall (7,7) over the Apples (6..8,8); a Coconut path
	// (2,2),(2,3) to the CoconutHBomb (2,4) of row 4: Block4 (0,4), BlastBlock (1,4); above that row a Block2
	// (4,3) and a caged Coconut (5,3). BoardPortals: portal-in 1 on Lemon (2,3), a wall below, portal-out 1 on
	// Apple (2,5) between the Apples (1,5) and (3,5).
	public class ObstacleTests
	{
		[Fact]
		public void GelAndCage_APathCannotStartCagedAndAClearTakesOneLayerOffEach()
		{
			ToMap(3);
			Play(3, "BoardObstacles");   // DestroyGel
			Assert.Equal(2, GameSceeneManager.JellyCount);
			// Board() is indexed [y, x], so [8, 1] is the cell at (1,8). A leading '#' marks a
			// cage and the last character marks gel.
			Assert.Equal("#Ap ", Board()[8, 1]);

			Move("1,8", "2,8", "3,7");   // three Apples, but from the cage: refused
			// A refused path uses no move.
			Assert.Equal(0, GameSceeneManager.boardManager.MoveUsed);

			Move("2,8", "1,8", "0,8");
			string[,] board = Board();
			Assert.Equal(1, GameSceeneManager.boardManager.MoveUsed);
			Assert.EndsWith(".", board[8, 0]);    // DoubleGel -> Gel
			Assert.EndsWith(" ", board[8, 2]);    // Gel cleared
			// Breaking the cage takes the clear, so its Apple is not cleared.
			Assert.Equal(" Ap ", board[8, 1]);    // the cage broke, its Apple stayed
			Assert.Equal(1, GameSceeneManager.JellyCount);
			// JellyMaxCount keeps the count the level started with.
			Assert.Equal(2, GameSceeneManager.JellyMaxCount);
		}

		[Fact]
		public void Blocks_ABlastStopsAtABlastBlockAndWearsABlockDownThatDoesNotFall()
		{
			ToMap(6);
			Play(6, "BoardObstacles");
			Move("2,2", "2,3", "2,4");   // fires the CoconutHBomb along row 4

			string[,] board = Board();
			Assert.NotEqual(" BB ", board[4, 1]);   // blasted
			Assert.Equal(" B4 ", board[4, 0]);      // behind the BlastBlock: untouched
			Assert.Equal(" B1 ", board[3, 4]);      // Block2 -> Block by the blast's radiance, still above its emptied tile
			Assert.Equal("#Co ", board[3, 5]);      // the caged Coconut neither broke nor fell
		}

		[Fact]
		public void Chocolate_SpreadsToOneNeighbourAfterASettledMove()
		{
			ToMap(6);
			Play(6, "BoardObstacles");
			Move("6,8", "7,8", "8,8");   // the first move of a level lets it rest
			// After the first move the Chocolate has not spread.
			Assert.Equal(1, Board().Cast<string>().Count(c => c == " Ch "));

			Move("2,2", "2,3", "2,4");
			string[,] board = Board();
			Assert.Equal(" Ch ", board[7, 1]);
			Assert.Equal(2, board.Cast<string>().Count(c => c == " Ch "));
			// The Chocolate can go to the cell above, left or right of it; below it, at (1,8), is
			// the cage.
			Assert.Contains(" Ch ", new[] { board[6, 1], board[7, 0], board[7, 2] });
		}

		[Fact]
		public void BeachBall_LeavesAtTheBottomCountsAndANewOneDropsIn()
		{
			ToMap(4);
			Play(4, "BoardObstacles");   // DropToBottom: two BeachBalls
			Move("6,8", "7,8", "8,8");

			// One of the two BeachBalls has left at the bottom and counts.
			Assert.Equal(1, GameSceeneManager.GameTarget[0]);
			// A new one has dropped in, so one BeachBall is still on the board.
			Assert.Single(Board().Cast<string>(), c => c == " Ba ");
		}

		[Fact]
		public void DestroyCube_ClearedCubesOfATargetTypeCountButACagedOneIsNotCleared()
		{
			ToMap(5);
			Play(5, "BoardObstacles");   // DestroyCube: 12 Apples, 12 Grapes
			Move("2,8", "1,8", "0,8");

			// The targets count what was collected: 2 of the three Apples in the path, because the
			// caged one is not cleared, and no Grapes.
			Assert.Equal(new List<int> { 2, 0 }, GameSceeneManager.GameTarget);
		}

		[Fact]
		public void Portal_ACubeThatFallsIntoPortalInComesOutOfItsPortalOut()
		{
			ToMap(6);
			Play(6, "BoardPortals");
			Game.Drag("1,5", "2,5", "3,5");   // clears the Apple under portal-out 1
			Game.Wait(1f);

			string[,] board = Board();
			Assert.Equal(" Le ", board[5, 2]);   // the Lemon of portal-in 1, past the wall
			Assert.Equal(" Co ", board[3, 2]);   // the Coconut above fell into portal-in 1
		}
	}
}
