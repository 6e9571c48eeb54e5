/*
 * Shows a tile count as three spaced digits; for example, 42 shows as 0, 4, 2.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class TilesCount : MonoBehaviour
{
	Text label;

	void Awake()
	{
		label = GetComponent<Text>();
	}

	public void DisplayCountTiles(int tiles)
	{
		label.text = tiles.ToString("0  0  0");
	}
}
