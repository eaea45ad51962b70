using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// A stage (scene 11, stage 1) played through the host's commands: the sticks, the switch, the pause
// and supply menus, the tutorial and the end of the stage.
public class StageTests : SaveFolderTest
{
	// The default player file with some lines changed (1 exp: 0 shows the tutorial, 5 base lives,
	// 8 base supply seconds, 10-15 the AP points of the six stats), then the host started on it and stage 1 loaded the way
	// the stage menu does, through the loading scene.
	void StartStage(int exp, int lives = 2, int supply = 30, string points = "0,0,0,0,0,0")
	{
		string[] lines = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources/Player/playerDefault.txt")).Split('\n');
		lines[1] = exp.ToString();
		lines[5] = lives.ToString();
		lines[8] = supply.ToString();
		points.Split(',').CopyTo(lines, 10);
		File.WriteAllText(Path.Combine(folder, "player1.txt"), string.Join("\n", lines));
		Host.Start(folder);
		Permanent().currentStage = 1;
		Engine.LoadScene(2);
		Run("wait 2");
		Assert.Equal(11, Application.loadedLevel);
	}

	// Waits out the "get ready" text.
	void WaitForStart()
	{
		Run("wait 120");
		Assert.True(Control.gameStart);
	}

	static GUIText Text(string name)
	{
		return GameObject.Find(name).GetComponent<GUIText>();
	}

	static GameObject Hero()
	{
		return GameObject.Find("Hero");
	}

	new string[] Save(string name)
	{
		return File.ReadAllText(Path.Combine(folder, name)).Split('\n');
	}

	// A finger on the stick whose centre is (cx, 111), 60 pixels toward the angle, for some frames.
	void Stick(int cx, double angle, int frames)
	{
		Run("hold " + (int)(cx + 60 * Math.Cos(angle)) + " " + (int)(111 + 60 * Math.Sin(angle)) + " " + frames);
	}

	[Fact]
	public void Stage1ShotToTheEnd_IsWonAndSaved()
	{
		StartStage(10);
		WaitForStart();
		ClearObstacles();
		GameObject hero = Hero();

		// The right stick aimed at the nearest enemy on the map, a few frames at a time.
		for (int frames = 0; !Control.gameEnd && frames < 6000; frames += 4)
		{
			GameObject target = Engine.Objects.Where(o => o.tag == "smallEnemy" || o.tag == "bigEnemy")
				.Where(o => o.GetComponent<Player>().meshRenderer.enabled && o.GetComponent<Player>().health > 0)
				.OrderBy(o => Vector2.Distance(o.transform.position, hero.transform.position)).FirstOrDefault();
			if (target == null)
			{
				Run("wait 4");
				continue;
			}
			Vector3 d = target.transform.position - hero.transform.position;
			Stick(689, Math.Atan2(d.y, d.x), 4);
		}
		Assert.True(Control.gameEnd);
		Assert.False(Control.gameLose);
		Run("wait 70");

		Assert.Equal(9, Application.loadedLevel);
		PermanentVariable permanent = Permanent();
		string[] player = Save("player1.txt");
		// 7 zombies (10 cr, 5 xp) and 7 crawlers (8 cr, 4 xp), then stage 1's rewards.
		Assert.Equal(1000 + 126 + 250 + permanent.survivalReward, int.Parse(player[3]));
		Assert.Equal(10 + 63 + 40 + permanent.timeBonus, int.Parse(player[1]));
		// 2 AP for the clear and 2 for each level above level 1, as the won screen reads the exp.
		int level = int.Parse(Text("info_value1").text);
		Assert.True(level > 1);
		Assert.Equal(5 + 2 + 2 * (level - 1), int.Parse(player[2]));
		Assert.Equal("1", player[16]);
		Assert.Equal("14", player[18]);
		foreach (string weapon in Save("weapon.txt").Where(l => l.Length > 0))
		{
			string[] fields = weapon.Split(',');
			if (fields[0] == "15" || fields[0] == "16" || fields[0] == "17")
				Assert.Equal("1", fields[1]);
		}
	}

	[Fact]
	public void PlayerFileSetsUpTheHeroAndTheHud_WithoutAPForOldLevels()
	{
		StartStage(60, points: "2,1,3,4,5,6");

		Player hero = Hero().GetComponent<Player>();
		Assert.Equal(120, hero.maxHealth);
		Assert.Equal(3, hero.life);
		Assert.Equal(30, hero.defense);
		Assert.Equal(60, hero.cashBonus);
		Assert.Equal(140, Hero().GetComponent<Control>().movePercentage);
		Assert.Equal("80", Text("sec_no_text").text);
		// Before the start: 60 exp is level 2 with 10 of 58 toward level 3.
		Assert.Equal("2", Text("level_no_text").text);
		Assert.Equal("10/58", Text("xp_no_text").text);
		Assert.Equal("1000", Text("cash_no_text").text);
		Assert.Equal("0%", Text("clear_no_text").text);

		WaitForStart();
		Assert.Equal(5, Control.player_ap);
	}

	[Fact]
	public void HeroWithNoLivesLeftDies_StageIsLost()
	{
		StartStage(10, lives: 0);
		WaitForStart();

		Hero().GetComponent<Player>().OnDamage(1000);
		Run("wait 120");

		Assert.Equal(10, Application.loadedLevel);
		Assert.True(Control.gameLose);
		Assert.Equal("0", Save("player1.txt")[16]);
	}

	[Fact]
	public void StickPushIntoAnObstacle_DoesNotScrollTheMap()
	{
		StartStage(10);
		WaitForStart();
		ClearObstacles();

		Stick(111, 0, 10);
		int scrolled = MapTiles.mapMoveX;
		Assert.True(scrolled > 0);

		// One obstacle just right of the hero.
		Vector3 hero = Hero().transform.position;
		Obstacle wall = MapTiles.obstacleInfo.First(o => o != null);
		wall.placeOnMap(new Vector2(hero.x + 3 + wall.rect.width / 2, hero.y));
		Stick(111, 0, 10);
		Assert.Equal(scrolled, MapTiles.mapMoveX);

		// Shot down, it no longer blocks.
		wall.OnDamage(100);
		Stick(111, 0, 10);
		Assert.True(MapTiles.mapMoveX > scrolled);
	}

	[Fact]
	public void SwitchGoesRoundTheSlots_MeleeStrikesOncePerReload()
	{
		StartStage(10);
		WaitForStart();
		ClearObstacles();
		Player hero = Hero().GetComponent<Player>();

		// The switch's place (360, 0, 114 x 47); its icon slides up after every switch.
		Run("tap 417 23");
		Run("tap 417 23");
		Run("tap 417 23");
		Assert.Equal("Knife", Text("nick").text);
		Melee melee = hero.meleeScript;
		Stick(689, 0, 2);
		float struck = melee.time;
		Assert.True(struck > 0);
		Stick(689, 0, 2);
		Assert.Equal(struck, melee.time);
		Run("wait " + (int)(hero.weapon.reload * 30 + 1));
		Stick(689, 0, 2);
		Assert.True(melee.time > struck);

		Run("tap 417 23");
		Assert.Equal("AR-15", Text("nick").text);
		Assert.Same(Control.weapons[0], hero.weapon);
	}

	[Fact]
	public void SupplyMenuRefillsAGunForItsPrice()
	{
		StartStage(10, supply: 2);
		WaitForStart();
		Stick(689, 0, 31);
		WeaponObject gun = Control.weapons[0];
		int missing = gun.ammo - gun.ammoLeft;
		Assert.True(missing > 0);
		Run("wait 40");
		Assert.True(Control.supplyUnlock);

		TapOn("Supply");
		Run("wait 40");
		Assert.True(Control.pauseGame);
		int price = missing * Permanent().weaponManager.weapon[gun.index].ammoPrice;
		Assert.Equal(price + "cr", Text("price_text2").text);
		int cash = Control.player_cash;

		TapOn("weaponbutton1");
		Assert.Equal(gun.ammo, gun.ammoLeft);
		Assert.Equal(cash - price, Control.player_cash);
		Assert.Equal("0cr", Text("price_text2").text);

		// The back button lies over the right stick: its tap closes the menu and fires nothing.
		TapOn("button");
		Assert.Equal(gun.ammo, gun.ammoLeft);
		Assert.False(Control.pauseGame);
		Assert.False(Control.supplyUnlock);
		Assert.True(Control.secCountDown > 0);
		Assert.False(Texture("equip1").enabled);
	}

	[Fact]
	public void PauseThenQuitAnsweredYes_SavesAndOpensTheStageMenu()
	{
		StartStage(10);
		WaitForStart();

		Run("key escape");
		Assert.True(Control.pauseGame);
		TapOn("pausebutton1");
		Assert.False(Control.pauseGame);

		TapOn("Pause");
		Assert.True(Texture("PauseMenu").enabled);
		TapOn("pausebutton2");
		Assert.True(Texture("pausebutton3").enabled);
		Assert.False(Texture("pausebutton1").enabled);
		TapOn("pausebutton4");
		Assert.True(Texture("pausebutton1").enabled);
		Assert.False(Texture("pausebutton3").enabled);
		TapOn("pausebutton2");
		File.Delete(Path.Combine(folder, "player1.txt"));
		TapOn("pausebutton3");

		Assert.Equal(1, Application.loadedLevel);
		Assert.Equal("10", Save("player1.txt")[1]);
		Assert.Contains("scene 1", output.ToString());
	}

	[Fact]
	public void NewPlayersFirstStage_ShowsTheTutorialUntilItsLastPage()
	{
		StartStage(0);
		Run("wait 120");
		Assert.False(Control.gameStart);
		Assert.True(Texture("help_bg").enabled);
		Assert.False(Texture("help_button1").enabled);
		Assert.Equal("Moving", Text("help_text2").text);

		TapOn("help_button2");
		TapOn("help_button1");
		Assert.Equal("Moving", Text("help_text2").text);
		TapOn("help_button2");
		TapOn("help_button2");
		Assert.Equal("Winning", Text("help_text2").text);
		TapOn("help_button2");

		Assert.False(Texture("help_bg").enabled);
		WaitForStart();
	}
}
