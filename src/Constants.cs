/*
 * Holds shared static values: the screen size, its top-left corner measured from the screen
 * centre, eight walking directions, nine weapon kinds and two caps on effects. The screen values
 * are read once, when the class is first used; a 1280 by 720 screen gives startX -640 and startY
 * 360.
 */
using UnityEngine;

[System.Serializable]
public class Constants : MonoBehaviour {

	[System.NonSerialized]
	public static int screenWidth = Screen.width;
	[System.NonSerialized]
	public static int screenHeight = Screen.height;
	[System.NonSerialized]
	public static int startX = -screenWidth/2;
	[System.NonSerialized]
	public static int startY = screenHeight/2;
	[System.NonSerialized]
	public static int equipMenuIndex;
	/// <summary>
	/// WALK_UP and RIFLE keep the default 0. The directions then step from up through left and
	/// bottom to right, ending at 7.
	/// </summary>
	[System.NonSerialized]
	public static int WALK_UP;
	[System.NonSerialized]
	public static int WALK_LEFT_UP = 1;
	[System.NonSerialized]
	public static int WALK_LEFT = 2;
	[System.NonSerialized]
	public static int WALK_LEFT_BOTTOM = 3;
	[System.NonSerialized]
	public static int WALK_BOTTOM = 4;
	[System.NonSerialized]
	public static int WALK_RIGHT_BOTTOM = 5;
	[System.NonSerialized]
	public static int WALK_RIGHT = 6;
	[System.NonSerialized]
	public static int WALK_RIGHT_UP = 7;
	[System.NonSerialized]
	public static int RIFLE;
	[System.NonSerialized]
	public static int SHOTGUN = 1;
	[System.NonSerialized]
	public static int MISSILE = 2;
	[System.NonSerialized]
	public static int LASER = 3;
	[System.NonSerialized]
	public static int GRENADE = 4;
	[System.NonSerialized]
	public static int LASER2 = 5;
	[System.NonSerialized]
	public static int ROCKET = 6;
	[System.NonSerialized]
	public static int GRENADE2 = 7;
	[System.NonSerialized]
	public static int MELEE = 8;
	[System.NonSerialized]
	public static int MAX_BLOOD_EFFECTS = 8;
	[System.NonSerialized]
	public static int MAX_DEAD_EFFECTS = 3;
}
