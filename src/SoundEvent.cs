/*
 * Names the game moments that can trigger a sound.
 */
using System;

[Serializable]
public enum SoundEvent
{
	Won,
	SelectTile,
	Shuffle,
	Hint,
	StartNewGame
}
