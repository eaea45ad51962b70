/*
 * Groups a player's prefab and combat stats; Serializable lets Unity serialize instances.
 */
using UnityEngine;

[System.Serializable]
public class PlayerObject
{
    public GameObject prefab;
    public string name;
    public int health;
    public int damage;
    public int speed;
    public float attackSpeed;
}
