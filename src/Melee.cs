/*
 * Runs a short melee hit. SetMeleeAttack must come first: it stores the damage, loads the effect
 * and turns the collider off. reset then places the hitbox and effect, turns them toward an angle
 * and turns the collider on for effectTime seconds. During that time collisions damage obstacles
 * and players, and Update then turns the collider off again and sets ready.
 */
using UnityEngine;
using System;

[System.Serializable]
public class Melee : MonoBehaviour
{
	public float time;
	public int damage;
	public float effectTime;
	public bool ready;
	public GameObject effect;
	public Effect effectInfo;
	public BoxCollider boxCollider;
	
	virtual public void SetMeleeAttack(int damage, System.String effectPath)
	{
		this.damage = damage;
		this.boxCollider = (BoxCollider) this.GetComponent(typeof(BoxCollider));
		boxCollider.enabled = false;
		effect = (GameObject) Instantiate(Resources.Load(effectPath));
		effectInfo = (Effect) effect.AddComponent("Effect");
		effectInfo.start();
		effectTime = 1;
		ready = true;
	}
	
	virtual public void reset(Vector2 pos, float radian)
	{
		// Every branch gives deg - 90 modulo 360, which points the object's up axis along the
		// angle: 45 degrees gives -45, and 120 gives 390, the same as 30.
		float deg = radian * 180 / Mathf.PI;
		float zAngle = 0;
		transform.position = pos;
		if (deg >= 0)
		{
			if (deg < 90)
				zAngle = deg - 90;
			else
				zAngle = deg + 270;
		}
		else
			zAngle = deg + 270;
		transform.rotation = Quaternion.Euler(new Vector3(0, 0, zAngle));
		effectInfo.reset(new Vector3(transform.position.x, transform.position.y, - 0.9f));
		effect.transform.rotation = Quaternion.Euler(new Vector3(0, 0, zAngle));
		boxCollider.enabled = true;
		ready = false;
		time = Time.realtimeSinceStartup;
	}
	
	virtual public void OnCollisionEnter(Collision collision)
	{
		GameObject target = collision.gameObject;
		if (target != null)
		{
			// Hits on "player"-tagged objects are ignored; other objects not tagged "obstacle" are
			// hurt when they carry a Player component.
			if (!target.tag.Equals("player"))
			{
				if (target.tag.Equals("obstacle"))
				{
					Obstacle curBlock = (Obstacle) target.GetComponent("Obstacle");
					curBlock.OnDamage(damage);
				}
				else
				{
					Player player = (Player) target.GetComponent("Player");
					if (player != null)
						player.OnDamage(damage);
				}
			}
		}
	}
	
	virtual public void Update()
	{
		// time is 0 while idle; after a reset at 10.0 with effectTime 1, the collider goes off on
		// the first frame after 11.0.
		if (time > 0 && Time.realtimeSinceStartup - time > effectTime)
		{
			time = 0;
			boxCollider.enabled = false;
			ready = true;
		}
	}
	
}
