// The prefabs the scripts load with Resources.Load, each with the components
// that the scripts expect to find on it. localScale is in pixels of the 800x480 layout, as
// Player.updateScale and Obstacle.updateScale read it. The enemy and weapon prefabs are named by the
// data files under the build output's Resources folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

static class Prefabs
{
	public static void Register()
	{
		Prefab("Prefabs/player", "player", 64, typeof(OTAnimatingSprite), typeof(Rigidbody), typeof(BoxCollider), typeof(MeshRenderer),
			typeof(Player), typeof(Control));
		// enemy.txt: id,name,prefab,health,... A prefab is a big enemy's when an enemy of 10000 health
		// or more uses it, as Player.updateScale draws those 1.5 times larger.
		List<string[]> enemies = Rows("Player/enemy").ToList();
		foreach (string[] enemy in enemies)
		{
			bool big = enemies.Any(e => e[2] == enemy[2] && int.Parse(e[3]) >= 10000);
			Prefab("Prefabs/" + enemy[2], big ? "bigEnemy" : "smallEnemy", big ? 96 : 64, typeof(OTAnimatingSprite),
				typeof(Rigidbody), typeof(BoxCollider), typeof(MeshRenderer), typeof(Player));
		}
		Prefab("Prefabs/EnemyHp", null, 1, typeof(GUITexture));
		Prefab("Prefabs/melee", null, 64, typeof(BoxCollider), typeof(Melee));
		Prefab("Effects/pfx/", null, 1, typeof(ParticleSystem));
		// weaponDefault.txt: field 7 the type (Constants' weapon ids), 8 the prefab, 9 the particle.
		// Player.createBullet takes a Melee from melee weapons, a Grenade from both grenades, a Laser
		// from LASER2 and a Bullet from the rest.
		foreach (string[] weapon in Rows("Shop/weaponDefault"))
		{
			int type = int.Parse(weapon[7]);
			if (type == Constants.MELEE)
				Prefab(weapon[8], null, 64, typeof(BoxCollider), typeof(Melee));
			else
				Prefab(weapon[8], null, 1, typeof(LineRenderer), typeof(BoxCollider),
					type == Constants.GRENADE || type == Constants.GRENADE2 ? typeof(Grenade) : type == Constants.LASER2 ? typeof(Laser) : typeof(Bullet));
			Prefab(weapon[9], null, 1, typeof(ParticleSystem));
		}
		// A Rigidbody, so that shots (which have none) collide with it.
		Prefab("Prefabs/obstacle/Obstacle", "obstacle", 128, typeof(OTSprite), typeof(BoxCollider), typeof(Rigidbody), typeof(Obstacle));
		Prefab("Prefabs/map/Map", null, 256, typeof(OTSprite));
		Prefab("Prefabs/Tile0", null, 256, typeof(OTSprite));
	}

	// One registration serves every path that starts with this one.
	static void Prefab(string path, string tag, float size, params Type[] components)
	{
		GameObject prefab = Engine.NewPrefab(Path.GetFileName(path.TrimEnd('/')));
		if (tag != null)
			prefab.tag = tag;
		prefab.transform.localScale = new Vector3(size, size, 1);
		foreach (Type component in components)
			prefab.AddComponent(component);
		Engine.RegisterPrefab(path, prefab);
	}

	// The comma fields of each non-blank line of a data file.
	static IEnumerable<string[]> Rows(string path)
	{
		foreach (string line in File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "Resources", path + ".txt")))
			if (line.Trim().Length > 0)
				yield return line.Trim().Split(',');
	}
}
