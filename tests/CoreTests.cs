/*
 * Exercises the data classes without the host. WeaponManager is parsed from made-up weapon.txt
 * lines, and EnemyManager from stage rows. PermanentVariable loads and saves its files. The last
 * two methods call Engine.Reset and point Application.persistentDataPath at a new temp folder, so
 * each PermanentVariable starts with no save and creates weapon.txt itself.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class CoreTests
{
	// One weapon.txt line: the 24 scalar fields, then the 10x6 upgrade grid, every row adding the
	// same value to each stat.
	static string WeaponLine(int id, int status, int category, int level, int weaponLvl, string upgradeStep)
	{
		// Among the scalar fields, 30 (index 14), 10 (index 15) and 400 (index 18) are the bases
		// for the ammo, damage and bullet-speed getters. Index 21 is weaponLvl, the number of
		// upgrade rows those getters add.
		string line = id + "," + status + ",Gun" + id + ",G" + id + ",Rifle," + category + "," + level + ",0,Bullet,Effects/pfx/Shot,Sounds/Shot,Icon"
			+ ",100,2,30,10,1,0.5,400,1.5,5," + weaponLvl + ",50,1.5";
		for (int i = 0; i < 60; i++)
			line += "," + upgradeStep;
		return line;
	}

	static WeaponManager Manager(params string[] lines)
	{
		var manager = new WeaponManager(lines.Length);
		foreach (string line in lines)
			manager.insertWeapon(line.Split(','));
		return manager;
	}

	[Fact]
	public void WeaponRecordSurvivesRawDataRoundTrip()
	{
		string line = WeaponLine(7, 4, 1, 2, 3, "2.5");
		WeaponManager manager = Manager(line);
		Assert.Equal(line, manager.getRawData(0));
		// With room for one record, an index past it returns null instead of throwing.
		Assert.Null(manager.getRawData(1));
	}

	[Fact]
	public void StatGettersAddOneUpgradeRowPerLevelAndMeleeHasNoAmmo()
	{
		WeaponManager manager = Manager(WeaponLine(1, 2, 0, 1, 2, "2.5"), WeaponLine(2, 2, 3, 1, 0, "2.5"));
		// Each row is truncated as it is added: 30 + 2 + 2.
		Assert.Equal(34, manager.getMaxAmmo(0));
		Assert.Equal(14, manager.getDamage(0));
		Assert.Equal(5.5f, manager.getReloadSpeed(0));
		Assert.Equal(404, manager.getBulletSpeed(0));
		// Category 3 is melee. With weaponLvl 0 no rows are added, so damage stays at the base 10,
		// and max ammo is 0 despite the base 30.
		Assert.Equal(0, manager.getMaxAmmo(1));
		Assert.Equal(10, manager.getDamage(1));
	}

	[Fact]
	public void CategoryListHoldsUnlockedWeaponsOfThatCategoryAndLevelOnly()
	{
		WeaponManager manager = Manager(WeaponLine(1, 0, 0, 1, 0, "0"), WeaponLine(2, 1, 0, 1, 0, "0"),
			WeaponLine(3, 3, 0, 1, 0, "0"), WeaponLine(4, 2, 0, 2, 0, "0"), WeaponLine(5, 2, 1, 1, 0, "0"));
		// Only the first three rows are category 0 at level 1, and two of them make the list. A
		// category no row has gives null, not an empty array.
		Assert.Equal(new[] { 1, 2 }, manager.getWeaponByCategory(0, 1));
		Assert.Null(manager.getWeaponByCategory(2, 1));
	}

	[Fact]
	public void EquippedSlotsFollowStatusThreeToSixAndOwnedShareCountsStatusTwoUp()
	{
		WeaponManager manager = Manager(WeaponLine(1, 5, 0, 1, 0, "0"), WeaponLine(2, 3, 0, 1, 0, "0"),
			WeaponLine(3, 1, 0, 1, 0, "0"), WeaponLine(4, 6, 3, 1, 0, "0"));
		// Slot k holds the manager index of the row with status 3 + k. Status 3 is index 1, status
		// 5 is index 0 and status 6 is index 3. No row has status 4, so that slot is -1.
		Assert.Equal(new[] { 1, -1, 0, 3 }, manager.getPlayerEquippedWeapon());
		// Two of category 0's three rows have status 2 or more, and the share truncates to 66. A
		// category with no rows gives 0.
		Assert.Equal(66, manager.getOwnedWeaponPercentage(0));
		Assert.Equal(0, manager.getOwnedWeaponPercentage(2));
	}

	[Fact]
	public void StageWavesSplitAtEachMarkerAndOverflowIsDropped()
	{
		var manager = new EnemyManager(1);
		// The three numbers after the header fields are the unlock ids. Each "s" or "n" closes the
		// wave before it, so the 9 after the last marker belongs to no wave.
		manager.insertStageEnemy("3,100,50,60,11,12,13,1,4,2,1,s,3,2,n,9".Split(','));
		manager.insertStageEnemy("4,100,50,60,11,12,13,1,4,s".Split(','));
		StageEnemy stage = manager.enemy[0];
		Assert.Equal(new[] { 11, 12, 13 }, stage.unlock);
		Assert.Equal(new[] { "1,4,2,1,", "3,2," }, stage.enemyType);
		// The manager's single slot is already filled, so the second row is dropped.
		Assert.Equal(1, manager.counter);
	}

	[Fact]
	public void FreshInstall_PermanentVariableStartsOnTheDefaultWeapons_AndFindsEnemiesPastABlankRow()
	{
		Engine.Reset();
		string folder = Directory.CreateTempSubdirectory().FullName;
		Application.persistentDataPath = folder;
		var permanent = new GameObject("PermanentVariable").AddComponent<PermanentVariable>();
		Engine.Frame();
		Assert.True(permanent.weaponManager.counter > 0);
		Assert.True(File.Exists(folder + "/weapon.txt"));
		Assert.Equal(0, permanent.getEnemyIndexById(1));

		// A blank row of enemy.txt leaves its slot empty.
		permanent.enemyData[0] = null;
		// The lookup skips the emptied slot and still finds id 2 at index 1. An id whose only slot
		// is empty gives -1.
		Assert.Equal(1, permanent.getEnemyIndexById(2));
		Assert.Equal(-1, permanent.getEnemyIndexById(1));
	}

	[Fact]
	public void SavedWeaponsLoadBack()
	{
		Engine.Reset();
		string folder = Directory.CreateTempSubdirectory().FullName;
		Application.persistentDataPath = folder;
		File.WriteAllText(folder + "/weapon.txt", WeaponLine(1, 2, 0, 1, 0, "1") + "\n" + WeaponLine(2, 3, 0, 1, 0, "1") + "\n");
		var permanent = new GameObject("PermanentVariable").AddComponent<PermanentVariable>();
		permanent.loadWeapons();
		Assert.Equal(2, permanent.weaponManager.counter);
		permanent.weaponManager.weapon[1].status = 4;
		permanent.weaponManager.weapon[1].weaponLvl = 2;
		permanent.saveWeapons();
		permanent.loadWeapons();
		Assert.Equal(4, permanent.weaponManager.weapon[1].status);
		// Damage is the base 10 plus 1 for each of two upgrade rows. Saving and loading again must
		// leave exactly two records in the file.
		Assert.Equal(12, permanent.weaponManager.getDamage(1));
		Assert.Equal(2, File.ReadAllLines(folder + "/weapon.txt").Length);
	}
}
