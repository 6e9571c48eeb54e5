/*
 * Tests Data and the tile counter directly, without scenes: free-tile rules on hand-built layouts,
 * the dealt solution, and the save round trip.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class DataTests : HostTest
{
	/// <summary>
	/// Places a tile with y fixed at 0; the tests read x as the column and z as the layer.
	/// </summary>
	static TileEntity At(float x, float z) => new TileEntity { position = new Vector3(x, 0, z) };

	[Theory]
	[InlineData(new float[0], true)]
	[InlineData(new float[] { 0, 0 }, true)]
	[InlineData(new float[] { 0, 0, 2, 0 }, false)]
	[InlineData(new float[] { 1, 1 }, false)]
	public void ATileIsFreeWithNothingAboveAndASideOpen(float[] others, bool free)
	{
		var tile = At(1, 0);
		var tiles = new List<TileEntity> { tile };
		// others holds x, z pairs. {0, 0} blocks one side and the tile stays free. {0, 0, 2, 0}
		// blocks both sides of the tile at x 1. {1, 1} puts a tile on top of it.
		for (int i = 0; i < others.Length; i += 2)
			tiles.Add(At(others[i], others[i + 1]));
		Assert.Equal(free, new Data { tiles = tiles }.IsTileInteractable(tile));
	}

	[Fact]
	public void GenerateSolvesEveryTileOnceInFreePairsOfOneSuit()
	{
		var data = new Data();
		data.Setup(4, 4, 4);
		Assert.Equal(64, data.tiles.Count);
		// A distinct count of 64 means no tile appears twice in the solution.
		Assert.Equal(64, data.solution.Distinct().Count());
		Assert.All(data.solution, t => Assert.Contains(t, data.tiles));
		var left = new List<TileEntity>(data.tiles);
		// Replays the solution two tiles at a time against the tiles still left, so each pair must
		// share a suit and be free at the moment it is removed.
		for (int i = 0; i < data.solution.Count; i += 2)
		{
			var a = data.solution[i];
			var b = data.solution[i + 1];
			Assert.Equal(a.suit, b.suit);
			Assert.True(data.IsTileInteractable(a, left) && data.IsTileInteractable(b, left));
			left.Remove(a);
			left.Remove(b);
		}
	}

	[Fact]
	public void SaveAndLoadRoundTripAndLoadWithoutASaveHasNoTiles()
	{
		var data = new Data();
		data.Setup(4, 4, 4);
		data.CollectTile(data.tiles[0]);
		data.Save();
		var loaded = Data.Load();
		Assert.Equal(data.tiles.Select(t => t.ToString()), loaded.tiles.Select(t => t.ToString()));
		Assert.Equal(data.collectedTiles.Select(t => t.ToString()), loaded.collectedTiles.Select(t => t.ToString()));
		Data.ClearSavedGame();
		// After ClearSavedGame, Load still returns a Data object, but its tiles list is null.
		Assert.Null(Data.Load().tiles);
	}

	[Fact]
	public void TilesCountSpacesOutThreeDigits()
	{
		var count = new GameObject("Count").AddComponent<TilesCount>();
		// 42 prints as three zero-padded digits with two spaces between each pair of digits.
		count.DisplayCountTiles(42);
		Assert.Equal("0  4  2", count.GetComponent<Text>().text);
	}
}
