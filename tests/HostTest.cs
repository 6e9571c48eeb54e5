/*
 * Base class for all host tests: the constructor resets shared engine state, and the helpers turn
 * names into numbered host commands and keep the latest screen text. Parallel runs are disabled
 * because the engine, the host and the data path are shared statics.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts the host on a fresh world and a fresh persistentDataPath, and clicks through it.
/// </summary>
public abstract class HostTest
{
	/// <summary>
	/// Text of the last screen returned by Start, Do or Click.
	/// </summary>
	protected string screen;

	protected HostTest()
	{
		foreach (var root in Engine.roots.ToArray())
			UnityEngine.Object.Destroy(root.gameObject);
		// Clears the static handler so listeners from earlier tests' tools do not receive this
		// test's offers.
		PopUpTool.OnPopUpsLoaded = null;
		// A new GUID folder for each test keeps earlier saves and files out of reach.
		Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "tiles-tests", Guid.NewGuid().ToString());
	}

	protected void Start(string scene, RuntimePlatform platform = RuntimePlatform.OSXEditor)
	{
		Host.Start(platform, scene);
		screen = Host.Screen();
	}

	protected string Do(string command) => screen = Host.Do(command);

	/// <summary>
	/// Host click numbers start at 1, hence the +1; a name that is not found gives index -1 and so
	/// sends "click 0".
	/// </summary>
	protected string Click(string name) => Do("click " + (Host.Selectables().FindIndex(s => s.name == name) + 1));

	protected void NewGame()
	{
		Start("1");
		Click("New Game");
	}

	protected List<Tile> FreeTiles() => Host.Selectables().Where(s => s.interactable).Select(s => s.GetComponent<Tile>()).Where(t => t != null).ToList();

	protected List<Tile> ClickFreePair()
	{
		// Picks two free tiles from the first suit that has more than one free tile; First throws
		// if there is none.
		var pair = FreeTiles().GroupBy(t => t.entity.suit).First(g => g.Count() > 1).Take(2).ToList();
		pair.ForEach(t => Click(t.name));
		return pair;
	}

	/// <summary>
	/// A hinted tile is one whose rendered line ends with " green".
	/// </summary>
	protected List<string> Hinted() => screen.Split('\n').Where(l => l.EndsWith(" green")).ToList();
}
