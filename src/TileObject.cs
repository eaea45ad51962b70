/*
 * Holds one tile's object, sprite, occupied flag and position values.
 */
using UnityEngine;

[System.Serializable]
public class TileObject
{
	public GameObject tile;
	public OTSprite otSprite;
	public bool occupied;
	
	public float actualPosX;
	public float actualPosY;
}
