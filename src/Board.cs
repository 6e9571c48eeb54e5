/*
 * Builds and runs a stacked tile-matching board. Data holds the tile entities, a precomputed
 * pairing order in solution, and a stack of collected tiles, and saves itself to PlayerPrefs as
 * JSON under one key. Board builds a grid of Spot views, each holding a fixed number of Tile
 * views. Reload then binds each spot's entities to those views by list index, wires click and
 * remove callbacks, refreshes interactability, saves and checks for game end. Matching two tiles
 * of one suit moves both entities into collectedTiles through onRemove, and Undo pops them back.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class TileEntity
{
	public int suit;
	public int overlay;
	public Vector3 position;



	public override string ToString()
	{
		return string.Format("[TileEntity] " + this.suit + " " + this.position);
	}
}

[System.Serializable]
public struct Data
{
	public List<TileEntity> tiles;
	public List<TileEntity> solution;
	public List<TileEntity> collectedTiles;

	/// <summary>
	/// Builds one entity per layer in every cell with a random suit 0..35 and position (column,
	/// row, layer). A suit equal to the one just below it is shifted by 1..35 modulo 36, so it can
	/// never repeat: last 7, draw 7, offset 30 gives 37 % 36 = 1.
	/// </summary>
	public void Setup(int rows, int columns, int layers)
	{
		// Resetting the collected stack means a fresh board has nothing to undo.
		collectedTiles = new List<TileEntity>();
		tiles = new List<TileEntity>();
		for (int i = 0; i < rows; ++i)
		{
			for (int o = 0; o < columns; ++o)
			{
				int lastSuit = -1;
				for (int l = 0; l < layers; ++l)
				{
					var e = new TileEntity();
					e.suit = UnityEngine.Random.Range(0, 36);
					e.overlay = UnityEngine.Random.Range(0, 1);
					e.position = new Vector3(o, i, l);

					e.suit = e.suit == lastSuit ? (e.suit + UnityEngine.Random.Range(1, 36)) % 36 : e.suit;
					lastSuit = e.suit;
					tiles.Add(e);
				}
			}
		}

		Generate();
	}

	/// <summary>
	/// Matches on x and y only, ignoring z, and keeps the order entities have in tiles; Reload
	/// pairs this list with a spot's tile views by index.
	/// </summary>
	public List<TileEntity> GetEntities(Vector3 spotPosition)
	{
		var e = new List<TileEntity>();
		foreach (var o in tiles)
		{
			if (o.position.x == spotPosition.x && o.position.y == spotPosition.y)
			{
				e.Add(o);

			}
		}

		return e;
	}

	/// <summary>
	/// Scores blockers in the given list, or in tiles when none is given, by exact position match.
	/// Each tile directly left or right at the same y and z adds 1, and a tile directly above at
	/// z+1 adds 2. The tile is free below 2, so one side neighbour is allowed, but two side
	/// neighbours or any tile above blocks it.
	/// </summary>
	public bool IsTileInteractable(TileEntity entity, List<TileEntity> entities = null)
	{
		if (entities == null)
			entities = tiles;

		var e = entity.position;
		var blocked = 0;
		foreach (var o in entities)
		{
			if (object.Equals(o.position, e + Vector3.right) || object.Equals(o.position, e - Vector3.right))
				blocked++;
			if (object.Equals(o.position, e + Vector3.forward))
			{
				blocked += 2;
			}
		}

		return blocked < 2;
	}

	/// <summary>
	/// Consumes a copy of tiles pair by pair into solution. When ProcessSolution reports a dead
	/// end, suits are shuffled and generation restarts from an empty solution through recursion.
	/// </summary>
	public void Generate()
	{
		var tempTiles = new List<TileEntity>(tiles);
		solution = new List<TileEntity>();
		while (tempTiles.Count > 0)
		{
			if (!ProcessSolution(tempTiles))
			{
				Shuffle();
				Generate();
				return;
			}
		}
	}

	/// <summary>
	/// Collects the free tiles of the remaining set and records the first equal-suit pair found,
	/// removing both from the set. With no pair, a single free tile returns false. With several,
	/// the first free tile takes the suit of a randomly chosen free tile (possibly itself) and true
	/// is returned so the caller tries again. The entities are shared with tiles, so this
	/// recolouring changes the real board.
	/// </summary>
	private bool ProcessSolution(List<TileEntity> tempEntities)
	{
		var selection = new List<TileEntity>();
		foreach (var tileEntity in tempEntities)
		{
			if (IsTileInteractable(tileEntity, tempEntities))
			{
				selection.Add(tileEntity);
			}
		}

		// j starts at 1 and skips i, so each pair can be checked in both orders.
		for (int i = 0; i < selection.Count - 1; ++i)
		{
			for (int j = 1; j < selection.Count; ++j)
			{
				if (j != i && selection[i].suit == selection[j].suit)
				{
					solution.Add(selection[i]);
					solution.Add(selection[j]);
					tempEntities.Remove(selection[i]);
					tempEntities.Remove(selection[j]);
					return true;
				}
			}
		}

		if (selection.Count == 1)
			return false;

		if (selection.Count > 1)
		{
			selection[0].suit = selection[UnityEngine.Random.Range(0, selection.Count)].suit;
		}

		return true;
	}

	/// <summary>
	/// Pushes the entity onto the undo stack while taking it off the board.
	/// </summary>
	public void CollectTile(TileEntity entity)
	{
		collectedTiles.Add(entity);
		tiles.Remove(entity);
	}

	/// <summary>
	/// Restores the most recent collected entity to the end of tiles; does nothing when the stack
	/// is empty.
	/// </summary>
	public void Undo()
	{
		if (collectedTiles.Count > 0)
		{
			tiles.Add(collectedTiles[collectedTiles.Count - 1]);
			collectedTiles.RemoveAt(collectedTiles.Count - 1);
		}
	}

	/// <summary>
	/// Makes 30 swap attempts between two random tiles, which may be the same tile. A swap is
	/// skipped when either tile would receive the suit of a tile directly above or below it in its
	/// own stack.
	/// </summary>
	public void Shuffle()
	{
		var repeat = 30;
		for (int i = 0; i < repeat; i++)
		{
			var rand1 = UnityEngine.Random.Range(0, tiles.Count);
			var rand2 = UnityEngine.Random.Range(0, tiles.Count);
			var tempSuit = tiles[rand1].suit;

			if (HasNeighborWithSuit(tiles[rand1], tiles[rand2].suit) ||
			   HasNeighborWithSuit(tiles[rand2], tiles[rand1].suit))
			{
				continue;
			}

			tiles[rand1].suit = tiles[rand2].suit;
			tiles[rand2].suit = tempSuit;

		}
	}

	private bool HasNeighborWithSuit(TileEntity tile, int suit)
	{
		foreach (var tileEntity in tiles)
		{
			if (tileEntity.position == tile.position + Vector3.forward || tileEntity.position == tile.position - Vector3.forward)
			{
				if (tileEntity.suit == suit) return true;
			}
		}

		return false;
	}

	public void Save()
	{
		// Serializes the whole struct, solution and undo stack included, under the "data" key.
		PlayerPrefs.SetString("data", JsonUtility.ToJson(this));
	}

	public static bool HasSavedGame()
	{
		return !string.IsNullOrEmpty(PlayerPrefs.GetString("data"));
	}

	public static void ClearSavedGame()
	{
		PlayerPrefs.DeleteKey("data");
	}

	public static Data Load()
	{
		if (HasSavedGame())
			return JsonUtility.FromJson<Data>(PlayerPrefs.GetString("data"));
		// With no save, this returns a default struct whose lists are null.
		return new Data();
	}
}

public class Board : MonoBehaviour
{
	[SerializeField] private Spot spotPrefab;
	[SerializeField] private Tile tilePrefab;
	[SerializeField] private TilesCount tilesCount;
	[SerializeField] private GameObject gameOver;

	private Data data;
	private List<Spot> spots = new List<Spot>();
	private int rows = 4;
	private int columns = 4;
	/// <summary>
	/// This is also the number of Tile views created per spot, so a spot can show at most this many
	/// entities.
	/// </summary>
	private int layers = 4;
	private Tile selectedTile;

	/// <summary>
	/// Starts a new game or loads the save, depending on the static flag. It then builds a spot at
	/// (i, j, 0) for every column and row, matching the entities' x and y, with one view per layer
	/// offset by -5 in local x.
	/// </summary>
	void Start()
	{
		data = new Data();
		if (GameTypeManager.isNewGame)
		{
			data.Setup(columns, rows, layers);
			NotificationCenter.DefaultCenter().PostNotification("StartNewGame");
		}
		else
		{
			data = Data.Load();
		}


		for (int i = 0; i < columns; ++i)
		{
			for (int j = 0; j < rows; ++j)
			{
				var spot = Instantiate(spotPrefab.gameObject).GetComponent<Spot>();
				spot.transform.SetParent(this.transform);
				spot.transform.localScale = Vector3.one;
				spot.transform.localPosition = Vector3.zero;
				spots.Add(spot);
				spot.position = new Vector3(i, j, 0);
				for (int k = 0; k < layers; ++k)
				{
					var tile = Instantiate(tilePrefab.gameObject).GetComponent<Tile>();
					tile.transform.SetParent(spot.transform);
					tile.transform.localScale = Vector3.one;
					tile.transform.localPosition = new Vector3(-5 * k, 0, 0);
					spot.tiles.Add(tile);
				}
			}
		}

		Reload();


	}

	void Update()
	{
		// The S solve and H hint shortcuts work only inside the macOS editor.
		if (Application.platform == RuntimePlatform.OSXEditor)
		{
			if (Input.GetKeyDown(KeyCode.S))
			{
				Solve();
			}

			if (Input.GetKeyDown(KeyCode.H))
			{
				Hint();
			}
		}
	}

	private void Reload()
	{
		foreach (var spot in spots)
		{
			var entities = data.GetEntities(spot.position);
			foreach (var tile in spot.tiles)
			{
				// View k is shown only when the spot has more than k entities; extra views are
				// hidden.
				var show = entities.Count > spot.tiles.IndexOf(tile);
				tile.gameObject.SetActive(show);
				if (show)
				{
					TileEntity entity = entities[spot.tiles.IndexOf(tile)];
					tile.Init(entity, (isOn) => { 
                        NotificationCenter.DefaultCenter().PostNotification("SelectTile");
                        Select(tile); 
                    });
					// Reload reuses the same views each time, so old listeners are cleared first;
					// otherwise every reload would add another CollectTile call.
					tile.onRemove.RemoveAllListeners();
					tile.onRemove.AddListener(() =>
					{
						data.CollectTile(tile.entity);
						tile.gameObject.SetActive(false);
					});
					tile.name = tile.entity.ToString();
					tile.SetInteractable(data.IsTileInteractable(tile.entity));
				}
			}
		}

		tilesCount.DisplayCountTiles(data.tiles.Count);
		// Saving on each reload keeps the stored game in step with every move.
		data.Save();
		CheckGameOver();
	}

	/// <summary>
	/// Declares a win when no tiles remain. Below layers*2 tiles, it counts tiles per x,y cell and
	/// ends the game when all remaining tiles sit in one cell, or in two cells with different
	/// counts. For example, counts 3 and 1 end the game, while 2 and 2 continue.
	/// </summary>
	private void CheckGameOver()
	{

		if (data.tiles.Count == 0)
		{
			NotificationCenter.DefaultCenter().PostNotification("Won");

			GameOver();
		}

		if (data.tiles.Count < layers * 2)
		{
			var countTilesBySpot = new Dictionary<string, int>();
			foreach (var tileEntity in data.tiles)
			{
				var key = tileEntity.position.x.ToString() + " " + tileEntity.position.y.ToString();
				if (countTilesBySpot.ContainsKey(key))
				{
					countTilesBySpot[key] = countTilesBySpot[key] + 1;
				}
				else
				{
					countTilesBySpot[key] = 1;
				}
			}

			var values = new List<int>(countTilesBySpot.Values);
			foreach (KeyValuePair<string, int> kvp in countTilesBySpot)
			{
				Debug.Log(kvp.Value + " for " + kvp.Key);
			}

			if (countTilesBySpot.Keys.Count == 1 || (countTilesBySpot.Keys.Count == 2 && (values[0] != values[1])))
				GameOver();
		}
	}

	private void GameOver()
	{
		gameOver.transform.SetAsLastSibling();
		gameOver.SetActive(true);
		Data.ClearSavedGame();
		GameTypeManager.isNewGame = true;
	}

	/// <summary>
	/// Selecting the selected tile again clears it through Select(null), which takes the last
	/// branch. A first tile becomes the selection, a second tile of the same suit removes both, and
	/// any other tile replaces the selection.
	/// </summary>
	private void Select(Tile tile)
	{
		if (selectedTile != null && selectedTile == tile)
		{
			Select(null);
			return;
		}
		if (tile != null)
		{
			tile.SetSelected(true);
		}

		if (selectedTile == null)
		{
			selectedTile = tile;

		}
		else if (tile != null && tile.entity.suit == selectedTile.entity.suit)
		{
			// StartCoroutine runs HideTiles up to its first yield at once. The copies are
			// therefore made while the originals are still active, before Remove can hide them.
			StartCoroutine(HideTiles(tile, selectedTile));

			tile.Remove();
			selectedTile.Remove();

			selectedTile = null;
			Reload();

		}
		else
		{
			selectedTile.SetSelected(false);
			selectedTile = tile;
			Debug.Log(selectedTile + "||||" + tile);
		}
	}

	/// <summary>
	/// Slides copies of the two tiles apart horizontally for 60 frames at 5 units per second, then
	/// destroys them; the copy that starts further right moves right.
	/// </summary>
	IEnumerator HideTiles(Tile tile0, Tile tile1)
	{
		var tileGo0 = Instantiate(tile0.gameObject, this.transform.parent);
		var tileGo1 = Instantiate(tile1.gameObject, this.transform.parent);

		var sign = tileGo0.transform.position.x > tileGo1.transform.position.x ? 1 : -1;
		var max = 60;
		for (int i = 0; i < max; ++i)
		{
			Vector3 offset = Vector3.right * sign * Time.deltaTime * 5;
			tileGo0.transform.position += offset;
			tileGo1.transform.position -= offset;
			yield return null;
		}

		Destroy(tileGo0);
		Destroy(tileGo1);
	}

	public void Hint()
	{
        NotificationCenter.DefaultCenter().PostNotification("Hint");
		var visibleEntities = new List<Tile>();

		foreach (var spot in spots)
		{
			var tiles = spot.tiles;

			foreach (var tile in tiles)
			{
				// Only active views are checked, because hidden views still hold entities from
				// earlier reloads.
				if (data.IsTileInteractable(tile.entity) && tile.gameObject.activeInHierarchy)
				{
					visibleEntities.Add(tile);
				}
			}

		}

		foreach (var tile1 in visibleEntities)
		{
			foreach (var tile2 in visibleEntities)
			{
				if (tile1.entity.position != tile2.entity.position && tile1.entity.suit == tile2.entity.suit)
				{
					StartCoroutine(tile1.ShowHint());
					StartCoroutine(tile2.ShowHint());
					return;
				}
			}
		}
	}

	/// <summary>
	/// Each match collects two entities, so two pops restore one whole move.
	/// </summary>
	public void Undo()
	{
		data.Undo();
		data.Undo();
		Reload();
		Select(null);
	}

	public void Solve()
	{
		StartCoroutine(ProcessSolution());
	}

	private IEnumerator ProcessSolution()
	{
		var i = 0;
		foreach (var item in data.solution)
		{
			SelectByEntity(item);
			// Waits alternate between 0.1 s after the first tile of a pair (i=0) and 0.6 s after
			// the second (i=1).
			yield return new WaitForSeconds((i++) % 2 * .5f + .1f);
		}
	}


	public void SelectByEntity(TileEntity entity)
	{
		foreach (Spot spot in spots)
		{
			foreach (Tile tile in spot.tiles)
			{
				// Finds a view by reference, so only the view currently bound to that entity is
				// selected.
				if (tile.entity == entity)
				{
					Debug.Log("SELECT BY");
					Select(tile);
					return;
				}
			}
		}
	}

	public void Shuffle()
	{
        NotificationCenter.DefaultCenter().PostNotification("Shuffle");
		Select(null);
		data.Shuffle();
		// Shuffling changes suits, so solution is rebuilt to fit the new suits before the board is
		// redrawn.
		data.Generate();
		Reload();
	}
}
