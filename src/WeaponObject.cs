/*
 * Holds one weapon's prefab, asset names, index, type, ammo counts, damage, speed, shots, reload
 * and reflect flag.
 */
using UnityEngine;

[System.Serializable]
public class WeaponObject
{
	public string prefab;
	public string name;
	public int index;
	public int type;
	public int ammo;
	public int ammoLeft;
	public int damage;
	public int speed;
	public int shots;
	public float reload;
	public string particle;
	public string icon;
	public string sound;
	public bool reflect;
}
