using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The hero, the enemies, the weapons' shots, the obstacles and the effects on stage 1 (scene 11),
// built from the host's prefabs and run frame by frame.
public class ActorTests : SaveFolderTest
{
	// Stage 1 with the default player file but for some lines (1 exp, 5 base lives, 6 base defence,
	// 9 base cash bonus) and, if given, the weapon ids for the three gun slots. A new player (0 exp)
	// gets the tutorial, which holds the stage before its start: no enemy comes of itself, so each test
	// places its own. The obstacles are moved far off, out of the shots' way. The clock is left past
	// the first half second, which the blood and the indicators wait for.
	void StartStage(int exp = 0, int lives = 2, int defence = 0, int bonus = 0, params int[] guns)
	{
		string[] lines = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources/Player/playerDefault.txt")).Split('\n');
		lines[1] = exp.ToString();
		lines[5] = lives.ToString();
		lines[6] = defence.ToString();
		lines[9] = bonus.ToString();
		File.WriteAllText(Path.Combine(folder, "player1.txt"), string.Join("\n", lines));
		Host.Start(folder);
		PermanentVariable permanent = Permanent();
		permanent.currentStage = 1;
		ShopWeapon[] weapons = permanent.weaponManager.weapon;
		for (int slot = 0; slot < guns.Length; slot++)
		{
			foreach (ShopWeapon weapon in weapons.Where(w => w != null && w.status == 3 + slot))
				weapon.status = 2;
			weapons.First(w => w != null && w.id == guns[slot]).status = 3 + slot;
		}
		Engine.LoadScene(11);
		Frames(20);
		ClearObstacles();
	}

	static void Frames(int n)
	{
		for (int i = 0; i < n; i++)
			Engine.Frame();
	}

	static Player Hero()
	{
		return Control.playerInfo;
	}

	// A zombie (enemy 1: 40 health, 5 damage, 10 cr, 5 xp) from the wave's pool, spawned the way
	// MapTiles.Update does it.
	static Player Zombie(float x, float y, int spawnSlot = 0)
	{
		Player zombie = Engine.Objects.Where(o => o.tag == "smallEnemy").Select(o => o.GetComponent<Player>())
			.First(p => p.name == "Zombie" && !p.meshRenderer.enabled);
		zombie.resetPlayer(new Vector3(x, y, 10));
		zombie.setIndicator(spawnSlot);
		return zombie;
	}

	[Fact]
	public void RifleShotsKillAZombie_ItPaysItsCashWithTheHerosBonusAndItsXp()
	{
		StartStage(bonus: 50);
		Player zombie = Zombie(150, 0);
		int damage = Control.weapons[0].damage;
		int cash = Control.player_cash, exp = Control.player_exp, kills = Control.player_kills;

		Hero().weaponShoot(0);
		Frames(8);
		Assert.Equal(40 - damage, zombie.health);

		for (int shot = 0; zombie.health > 0 && shot < 10; shot++)
		{
			Hero().weaponShoot(0);
			Frames(8);
		}
		Assert.Equal(cash + 10 + 5, Control.player_cash);
		Assert.Equal(exp + 5, Control.player_exp);
		Assert.Equal(kills + 1, Control.player_kills);
		Assert.Equal(1, Control.enemyKilled);
		Assert.True(zombie.meshRenderer.enabled);
		// The body goes a second after death, which frees its place in the pool.
		Frames(31);
		Assert.False(zombie.meshRenderer.enabled);
	}

	[Theory]
	[InlineData(25, 4)]
	// No hit deals less than 1.
	[InlineData(100, 1)]
	public void ZombieWalksUpAndStrikes_TheHerosDefenceTakesItsShare(int defence, int hurt)
	{
		StartStage(defence: defence);
		Player zombie = Zombie(120, 0);

		// It waits a second after spawning, then walks up and strikes once.
		Frames(29);
		Assert.Equal(120, zombie.transform.position.x);
		Frames(31);
		Assert.True(zombie.transform.position.x < 120);
		Assert.Equal(Hero().maxHealth - hurt, Hero().health);
		Assert.Equal("hit left", zombie.anim);
	}

	[Fact]
	public void HeroKilledWithALifeLeft_RespawnsAfterASecondAndIsUnhurtForThree()
	{
		StartStage(lives: 1);
		Player hero = Hero();

		hero.OnDamage(1000);
		Assert.Equal(0, hero.health);
		Assert.False(hero.boxCollider.enabled);
		Frames(29);
		Assert.Equal(1, hero.life);
		Frames(2);
		Assert.Equal(0, hero.life);
		Assert.Equal(hero.maxHealth, hero.health);
		Assert.True(hero.boxCollider.enabled);
		Assert.False(Control.gameEnd);

		hero.OnDamage(50);
		Assert.Equal(hero.maxHealth, hero.health);
		Frames(92);
		hero.OnDamage(50);
		Assert.Equal(hero.maxHealth - 50, hero.health);
	}

	[Fact]
	public void HeroResetAfterTheMapScrolled_StaysWhereItIsPut()
	{
		StartStage();
		Hero().GetComponent<Control>().tileMap.updateMove(30, 0);
		Frames(1);
		Assert.Equal(30, MapTiles.mapMoveX);

		Hero().resetPlayer(new Vector3(10, 20, 10));
		Frames(1);
		Assert.Equal(new Vector3(10, 20, 10), Hero().transform.position);
	}

	[Fact]
	public void ObstacleRect_IsItsSpriteOnTheMap_SoCollideObstacleBlocksTheHeroInsideIt()
	{
		StartStage();
		Control control = Hero().GetComponent<Control>();
		Obstacle wall = MapTiles.obstacleInfo.First(o => o != null);
		Vector2 size = wall.otSprite._size;

		wall.placeOnMap(new Vector2(100, 20));
		Assert.Equal(new Rect(100 - size.x / 2, 20 - size.y / 2, size.x, size.y), wall.rect);
		// A move of 30 to the right still leaves the hero (at 0,0) outside; 40 takes him in.
		Assert.False(control.collideObstacle(30, 0));
		Assert.True(control.collideObstacle(40, 0));

		// Scrolling the map 30 to the right moves the obstacle and its rect 30 to the left.
		control.tileMap.updateMove(30, 0);
		Frames(1);
		Assert.Equal(30, MapTiles.mapMoveX);
		Assert.Equal(100 - 30 - size.x / 2, wall.rect.x);
		Assert.True(control.collideObstacle(10, 0));
	}

	[Fact]
	public void RifleShotsAtAnObstacle_DestroyItOnceItsHundredHealthIsGone()
	{
		StartStage();
		Obstacle wall = MapTiles.obstacleInfo.First(o => o != null);
		wall.placeOnMap(new Vector2(200, 0));
		int hits = (100 + Control.weapons[0].damage - 1) / Control.weapons[0].damage;

		for (int i = 0; i < hits - 1; i++)
		{
			Hero().weaponShoot(0);
			Frames(5);
		}
		Frames(5);
		Assert.Equal(100 - (hits - 1) * Control.weapons[0].damage, wall.health);

		Hero().weaponShoot(0);
		Frames(10);
		Assert.True(wall == null);
		Assert.Equal("Untagged", wall.gameObject.tag);
		Assert.False(Hero().GetComponent<Control>().collideObstacle(-200, 0));
	}

	[Theory]
	[InlineData(600, 100, 750, 340)]
	[InlineData(-700, -400, 0, 0)]
	public void ZombieOffScreen_ShowsItsIndicatorAtTheEdgeTowardIt(float x, float y, float edgeX, float edgeY)
	{
		StartStage();
		Player zombie = Zombie(x, y, 4);
		GUITexture indicator = MapTiles.indicators[4];

		Frames(1);
		Assert.True(indicator.enabled);
		Assert.Equal(new Rect(edgeX, edgeY, 50, 50), indicator.pixelInset);

		// Back on screen, the indicator goes at the next check, half a second on.
		zombie.transform.position = new Vector3(100, 0, 10);
		Frames(16);
		Assert.False(indicator.enabled);
	}

	[Fact]
	public void TapOnTheSwitch_TheIconRisesBackToItsPlaceWithTheNextWeapon()
	{
		StartStage(exp: 10);
		Frames(120);
		Assert.True(Control.gameStart);
		GUITexture icon = GameObject.Find("Switch").GetComponent<GUITexture>();
		Rect place = Hero().GetComponent<Control>().WeaponSwapArea;
		Assert.Equal(place, icon.pixelInset);

		Assert.True(Host.Command("tap " + (int)(place.x + 10) + " " + (int)(place.y + 10), output));
		Assert.Equal(Control.weapons[1], Hero().weapon);
		Assert.True(icon.pixelInset.y < place.y);
		Frames(10);
		Assert.Equal(place, icon.pixelInset);
	}

	[Fact]
	public void ShotgunShot_FiresOnePelletPerShotForOneAmmo()
	{
		StartStage();
		Player hero = Hero();
		hero.equipWeapon(Control.weapons[1], 1);
		int ammo = Control.weapons[1].ammoLeft;

		hero.weaponShoot(0);
		int fired = Enumerable.Range(0, hero.shotgunBulletAmount).Count(i => hero.weaponBullet[1, i].GetComponent<Bullet>().line.enabled);
		Assert.Equal(Control.weapons[1].shots, fired);
		Assert.Equal(ammo - 1, Control.weapons[1].ammoLeft);
	}

	[Fact]
	public void MissileFiredAway_HomesOntoTheVisibleZombie()
	{
		StartStage(guns: 9);
		Player zombie = Zombie(200, 0);
		zombie.setHealth(1000);
		int damage = Control.weapons[0].damage;

		Hero().weaponShoot(Mathf.PI / 2);
		Frames(60);
		Assert.True(zombie.health < 1000);
		Assert.Equal(0, (1000 - zombie.health) % damage);

		// Heading down at a zombie below, a check keeps the heading on it.
		Bullet missile = Hero().weaponBullet[0, 0].GetComponent<Bullet>();
		missile.resetBullet(new Vector2(0, 0), -Mathf.PI / 2, Zombie(0, -200, 1).gameObject);
		missile.adjustDirection();
		Assert.Equal(-Mathf.PI / 2, Mathf.Atan2(missile.headSpeedY, missile.headSpeedX), 3);
	}

	[Fact]
	public void RocketHit_ItsBlastHurtsTheZombieAgainAndStaysOnItsPlaceOfTheMap()
	{
		StartStage(guns: 8);
		Player zombie = Zombie(150, 0);
		zombie.setHealth(1000);
		int damage = Control.weapons[0].damage;

		Hero().weaponShoot(0);
		Frames(10);
		Explosion blast = Engine.Objects.Select(o => o.GetComponent<Explosion>()).Single(e => e != null);
		Assert.Equal(1000 - 2 * damage, zombie.health);
		Assert.Equal(150, blast.transform.position.x);

		Hero().GetComponent<Control>().tileMap.updateMove(30, 0);
		Frames(1);
		Assert.Equal(120, blast.transform.position.x);
		Frames(30);
		Assert.True(blast == null);
	}

	[Fact]
	public void GrenadeLands_ItsBlastHurtsTheZombieThereAndItsFireGoesWithIt()
	{
		StartStage();
		Player hero = Hero();
		hero.equipWeapon(Control.weapons[2], 2);
		Player zombie = Zombie(290, 0);
		zombie.setHealth(1000);

		hero.weaponShoot(0);
		Grenade grenade = hero.weaponBullet[2, 0].GetComponent<Grenade>();
		Frames(20);
		Assert.Equal(1000, zombie.health);
		Frames(15);
		Assert.Equal(1000 - Control.weapons[2].damage, zombie.health);
		GameObject fire = grenade.explodeEffect;
		Assert.True(fire.GetComponent<ParticleSystem>().isPlaying);

		Frames(31);
		Assert.False(grenade.line.enabled);
		Assert.True(fire == null);
	}

	[Fact]
	public void BeamThroughTwoZombies_HurtsBothAndKeepsFiring()
	{
		StartStage(guns: 11);
		Player near = Zombie(120, 0, 0), far = Zombie(260, 0, 1);
		int damage = Control.weapons[0].damage;

		Hero().weaponShoot(0);
		Frames(15);
		Assert.Equal(40 - damage, near.health);
		Assert.Equal(40 - damage, far.health);
		Assert.False(Hero().weaponBullet[0, 0].GetComponent<Laser>().ready);
	}

	[Fact]
	public void KnifeStrike_HurtsTheZombieBesideTheHeroForASecond()
	{
		StartStage();
		Player hero = Hero();
		hero.equipWeapon(Control.weapons[3], 3);
		Player zombie = Zombie(50, 0);

		hero.performMelee(0);
		Frames(1);
		Assert.Equal(40 - Control.weapons[3].damage, zombie.health);
		Assert.Equal("hit left", hero.anim);
		Frames(31);
		Assert.True(hero.meleeScript.ready);
		Assert.False(hero.meleeScript.boxCollider.enabled);

		// An obstacle shot down in the frame the next strike reaches it has lost its tag already.
		Obstacle wall = MapTiles.obstacleInfo.First(o => o != null);
		wall.placeOnMap(new Vector2(-50, 0));
		wall.OnDamage(100);
		hero.performMelee(Mathf.PI);
		Frames(1);
		Assert.True(wall == null);
	}

	[Fact]
	public void ZombieHitThenKilled_PlaysBloodThenGibsThatStopAfterTheirTime()
	{
		StartStage();
		Player zombie = Zombie(100, 50);

		zombie.OnDamage(10);
		Effect blood = MapTiles.bloodEffect[0].GetComponent<Effect>();
		Assert.False(blood.ready);
		Assert.Equal(new Vector3(100, 50, -0.5f), blood.transform.position);
		zombie.OnDamage(100);
		Effect gibs = MapTiles.deadEffect[0].GetComponent<Effect>();
		Assert.Same(MapTiles.smallDeadEffect[0], gibs.gameObject);
		Assert.True(gibs.particleEffect.isPlaying);

		Frames(46);
		Assert.True(blood.ready);
		Assert.True(gibs.ready);
		Assert.False(gibs.particleEffect.isPlaying);
	}
}
