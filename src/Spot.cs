/*
 * Plain data: a position and tiles; added components get an empty list.
 */
using System.Collections.Generic;
using UnityEngine;

public class Spot : MonoBehaviour
{
	public Vector3 position;
	public List<Tile> tiles;
}
