/*
 * Drives the whole game through the text host: each test boots a scene by its number, clicks
 * selectables by name, and checks the rendered screen text and what Data.Load reads back from the
 * save. The tests use scene "0" for the splash, "1" for the menu and "2" for the board directly.
 * The tile counter prints three spaced digits, so "0  6  4" means 64 tiles remain and "0  6  2"
 * means one pair has been removed.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class BoardTests : HostTest
{
	[Fact]
	public void StartShowsSplashThenMenuWithOffersLoaded()
	{
		Start("0");
		Assert.Contains("Splash", screen);
		// The splash turns into the menu only after time passes, so the wait comes before any menu
		// assertion.
		Do("wait 1");
		Assert.Contains("1 New Game\n2 Continue disabled", screen);
		Assert.Contains("Remove Ads", screen);
		// Offers are already loaded when the menu shows, so the remove-ads tool has an active
		// pop-up.
		Assert.Equal("Remove ads", Engine.Live().OfType<RemoveAdsTool>().Single().GetActivePopUp().title);
	}

	[Fact]
	public void NewGameDealsAFullBoardWithASolutionAndSavesIt()
	{
		NewGame();
		Assert.Contains("0  6  4", screen);
		// 16 spots and 64 tiles match a 4 by 4 by 4 deal, and the saved solution holds one entry
		// per tile.
		Assert.Equal(16, Engine.Live().OfType<Spot>().Count());
		Assert.Equal(64, Engine.Live().OfType<Tile>().Count());
		Assert.Equal(64, Data.Load().solution.Count);
	}

	[Fact]
	public void ContinueIsEnabledWithASaveAndLoadsTheBoardAsItWas()
	{
		NewGame();
		ClickFreePair();
		Do("wait 2");
		// Snapshots every selectable's name and interactable flag, which Continue must reproduce
		// exactly.
		var before = Host.Selectables().Select(s => s.name + s.interactable).ToList();
		Click("Menu");
		Assert.Contains("2 Continue\n", screen);
		Click("Continue");
		// Continue brings back the board with the collected pair still gone, leaving 62 tiles.
		Assert.Contains("0  6  2", screen);
		Assert.Equal(before, Host.Selectables().Select(s => s.name + s.interactable).ToList());
	}

	[Fact]
	public void RulesAndOptionsOpenTheirScenesAndMenuReturns()
	{
		Start("1");
		Click("Rules");
		Assert.StartsWith("----\nRules:", screen);
		Click("Menu");
		Click("Options");
		Assert.Equal("----\nOptions\n1 Menu", screen);
		Click("Menu");
		Assert.Contains("New Game", screen);
	}

	[Fact]
	public void FreePairOfOneSuitIsRemovedAndSaved()
	{
		NewGame();
		Assert.Contains("(1.0, 0.0, 3.0) disabled grey", screen);
		Assert.Equal(8, FreeTiles().Count);
		ClickFreePair();
		Assert.Contains("0  6  2", screen);
		// The saved tile list shrinking to 62 shows that the removal was written to disk, not only
		// drawn.
		Assert.Equal(62, Data.Load().tiles.Count);
	}

	[Fact]
	public void AnotherSuitMovesTheSelectionAndTheSelectedTileClearsIt()
	{
		NewGame();
		var first = FreeTiles()[0];
		// First throws if the deal has no two free tiles of different suits.
		var other = FreeTiles().First(t => t.entity.suit != first.entity.suit).name;
		Click(first.name);
		// A selected tile renders with "on yellow". Clicking a tile of another suit moves the
		// highlight to it. Clicking the highlighted tile again clears it without collecting
		// anything, so the count stays at 64.
		Assert.Contains(first.name + " on yellow\n", screen);
		Click(other);
		Assert.Contains(first.name + "\n", screen);
		Assert.Contains(other + " on yellow\n", screen);
		Click(other);
		Assert.DoesNotContain(" on ", screen);
		Assert.Contains("0  6  4", screen);
	}

	[Fact]
	public void UndoRestoresTheLastPairAndDoesNothingWithoutOne()
	{
		NewGame();
		// Undo with nothing collected must leave the board unchanged.
		Click("Undo");
		Assert.Contains("0  6  4", screen);
		// Tile strings are sorted, so the comparison ignores the order in which undone tiles come
		// back.
		var before = Data.Load().tiles.Select(t => t.ToString()).OrderBy(t => t).ToList();
		ClickFreePair();
		Click("Undo");
		Assert.Contains("0  6  4", screen);
		Assert.Equal(before, Data.Load().tiles.Select(t => t.ToString()).OrderBy(t => t));
	}

	[Fact]
	public void HintFlashesAFreePairOfOneSuit()
	{
		NewGame();
		Click("Hint");
		var hinted = Hinted();
		Assert.Equal(2, hinted.Count);
		// The test treats the third space-separated word of each hinted line as the tile's suit.
		Assert.Equal(hinted[0].Split(' ')[2], hinted[1].Split(' ')[2]);
		// The hint highlight is gone within 0.3 seconds.
		Do("wait 0.3");
		Assert.Empty(Hinted());
	}

	[Fact]
	public void ShuffleChangesSuitsAndRebuildsTheSolution()
	{
		NewGame();
		var before = Data.Load().tiles.Select(t => t.suit).ToList();
		Click("Shuffle");
		var data = Data.Load();
		Assert.Contains("0  6  4", screen);
		// Suits are compared in list order, so a shuffle that dealt the same sequence would fail
		// here.
		Assert.NotEqual(before, data.tiles.Select(t => t.suit));
		Assert.Equal(64, data.solution.Count);
	}

	[Fact]
	public void KeysInTheEditorHintAndSolveToGameOverThenTheNextBoardIsNew()
	{
		NewGame();
		Do("key H");
		Assert.Equal(2, Hinted().Count);
		// S starts the solver, and 40 seconds are allowed for it to play all 32 pairs of the
		// 64-tile solution.
		Do("key S");
		Do("wait 40");
		Assert.Contains("0  0  0", screen);
		Assert.EndsWith("Game Over", screen);
		// Game over deletes the save, which is why Continue is disabled again on the menu.
		Assert.False(Data.HasSavedGame());
		Click("Menu");
		Assert.Contains("2 Continue disabled", screen);
		Click("New Game");
		Assert.Contains("0  6  4", screen);
	}

	[Theory]
	[InlineData(new[] { 0, 0, 0 }, true)]
	[InlineData(new[] { 0, 0, 3 }, true)]
	[InlineData(new[] { 0, 3 }, false)]
	[InlineData(new[] { 0, 1, 3 }, false)]
	public void AStuckBoardIsGameOver(int[] columns, bool over)
	{
		var data = new Data { tiles = new List<TileEntity>(), solution = new List<TileEntity>(), collectedTiles = new List<TileEntity>() };
		// Each x places a tile in column x, one layer above the tiles already in that column. For
		// example, {0, 0, 3} gives (0,0,0), (0,0,1) and (3,0,0).
		foreach (var x in columns)
			data.tiles.Add(new TileEntity { position = new Vector3(x, 0, data.tiles.Count(t => t.position.x == x)) });
		data.Save();
		// With isNewGame cleared, scene 2 loads the saved board instead of dealing a new one.
		GameTypeManager.isNewGame = false;
		Start("2");
		Assert.Equal(over, screen.EndsWith("Game Over"));
		// The save must be gone exactly when the board is over.
		Assert.Equal(!over, Data.HasSavedGame());
	}

	[Fact]
	public void GameTypeManagerKeepsResumeOffWithoutASaveWhateverFilesLie()
	{
		Directory.CreateDirectory(Application.persistentDataPath);
		// An empty file under the save's name must not count as a saved game.
		File.WriteAllText(Path.Combine(Application.persistentDataPath, "savedModel.gd"), "");
		Start("1");
		Assert.Contains("2 Continue disabled", screen);
	}

	[Fact]
	public void EventInvokerRaisesItsEventAfterTheDelay()
	{
		var raised = 0;
		var invoker = new GameObject("Invoker").AddComponent<EventInvoker>();
		invoker.eventToInvoke.AddListener(() => raised++);
		// Invoke(0.5f) fires once after half a second: nothing has happened at 0.4 s, and there is
		// exactly one call by 0.6 s.
		invoker.Invoke(0.5f);
		Engine.Wait(0.4f);
		Assert.Equal(0, raised);
		Engine.Wait(0.2f);
		Assert.Equal(1, raised);
	}
}
