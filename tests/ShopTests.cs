using System;
using System.IO;
using UnityEngine;
using Xunit;

// The equip menu (3) and the shop (4), run through the host's scenes.
public class ShopTests : SaveFolderTest
{
	public ShopTests()
	{
		Host.Start(folder);
	}

	// The equip menu as the stage menu's equip button opens it, once it has opened.
	static void OpenEquip()
	{
		Engine.LoadScene(3);
		Engine.Frame();
		Run("wait 30");
	}

	// The shop for gun slot 1, opened by its weapon button, once the shop has opened. The shop
	// drops a tap within 0.2 s of the last, so each tap is followed by 6 frames.
	static void OpenShop()
	{
		OpenEquip();
		Assert.Contains("scene 4", Run("tap 561 342", "wait 60"));
	}

	static string Run(params string[] lines)
	{
		var output = new StringWriter();
		foreach (string line in lines)
		{
			Host.Command(line, output);
			if (line.StartsWith("tap"))
				Host.Command("wait 6", output);
		}
		return output.ToString();
	}

	// The weapon.txt fields of a weapon by name.
	string[] Weapon(string name)
	{
		foreach (string line in Save("weapon.txt").Split('\n'))
			if (line.Split(',').Length > 2 && line.Split(',')[2] == name)
				return line.Split(',');
		return null;
	}

	// The name of the weapon of that status: 3 is gun slot 1.
	string WeaponOfStatus(string status)
	{
		foreach (string line in Save("weapon.txt").Split('\n'))
			if (line.Split(',').Length > 2 && line.Split(',')[1] == status)
				return line.Split(',')[2];
		return null;
	}

	// The first weapon for sale on the energy tab (category 2) at level 1: shop button 1 there.
	string[] FirstEnergyWeapon()
	{
		foreach (string line in Save("weapon.txt").Split('\n'))
		{
			string[] fields = line.Split(',');
			if (fields.Length > 6 && fields[5] == "2" && fields[6] == "1")
				return fields;
		}
		return null;
	}

	[Fact]
	public void EquipDefencePointIsShownAndSavedByClose()
	{
		string[] player = Save("player1.txt").Split('\n');
		int ap = int.Parse(player[2]);
		int defence = int.Parse(player[6]) + 10 * int.Parse(player[12]);
		OpenEquip();

		// Upgrade, then the defence row's button.
		string shown = Run("tap 100 355", "tap 540 225", "show");
		Assert.Contains("text info_value3 \"" + (ap - 1) + "\"", shown);
		Assert.Contains("text info_value7 \"" + (defence + 10) + "%\"", shown);
		Assert.Contains("text ap_text3 \"" + (int.Parse(player[12]) + 1) + "/25\"", shown);
		Assert.Equal(player[12], Save("player1.txt").Split('\n')[12]);

		// Close, the session begun before midnight.
		SessionOf23Hours();
		Run("tap 600 410");
		string[] saved = Save("player1.txt").Split('\n');
		Assert.Equal("" + (ap - 1), saved[2]);
		Assert.Equal("" + (int.Parse(player[12]) + 1), saved[12]);
		Assert.True(int.Parse(saved[19]) >= int.Parse(player[19]) + 23 * 3600);
		Assert.DoesNotContain("texture upgrade_menu ", Run("show"));
	}

	[Fact]
	public void EquipStatAtItsMaxTakesNoAP()
	{
		SetLine("player1.txt", 12, "25");
		string ap = Save("player1.txt").Split('\n')[2];
		OpenEquip();

		string shown = Run("tap 100 355", "tap 540 225", "show");
		Assert.Contains("text info_value3 \"" + ap + "\"", shown);
		Assert.Contains("text ap_text3 \"25/25\"", shown);
	}

	[Fact]
	public void ShopBuysAWeaponForSaleWithEnoughCash()
	{
		string[] weapon = FirstEnergyWeapon();
		Assert.Equal("1", weapon[1]);
		int price = int.Parse(weapon[12]);
		SetLine("player1.txt", 3, "" + (price + 7));
		OpenShop();

		// The energy tab, shop button 1, buy.
		string shown = Run("tap 350 370", "tap 150 310", "tap 700 260", "show");
		Assert.Contains("text cash_value \"7\"", shown);
		Assert.Contains("text item_price_text1 \"Owned\"", shown);
		Assert.DoesNotContain("texture control_button1 ", shown);
		Assert.Equal("2", Weapon(weapon[2])[1]);
		Assert.Equal("7", Save("player1.txt").Split('\n')[3]);
	}

	[Fact]
	public void ShopWithoutTheCashBuysNothing()
	{
		string[] weapon = FirstEnergyWeapon();
		int price = int.Parse(weapon[12]);
		SetLine("player1.txt", 3, "" + (price - 1));
		string weapons = Save("weapon.txt");
		OpenShop();

		string shown = Run("tap 350 370", "tap 150 310", "tap 700 260", "show");
		Assert.Contains("text cash_value \"" + (price - 1) + "\"", shown);
		Assert.Contains("text item_price_text1 \"" + price + "cr\"", shown);
		Assert.Contains("texture control_button1 ", shown);
		Assert.Equal(weapons, Save("weapon.txt"));
		Assert.Equal("" + (price - 1), Save("player1.txt").Split('\n')[3]);
	}

	[Fact]
	public void ShopUpgradeSurvivesARestart()
	{
		// The shop opens on gun slot 1's weapon.
		string name = WeaponOfStatus("3");
		int level = int.Parse(Weapon(name)[21]);
		OpenShop();

		Assert.Contains("text info_value7 \"" + name + "\"", Run("show"));
		Assert.Contains("text info_value10 \"LV: " + (level + 1) + "\"", Run("tap 700 160", "show"));
		Assert.Contains("scene 3", Run("tap 700 430"));

		Host.Start(folder);
		Assert.Equal("" + (level + 1), Weapon(name)[21]);
		OpenShop();
		Assert.Contains("text info_value10 \"LV: " + (level + 1) + "\"", Run("show"));
	}

	[Fact]
	public void ShopEquipsAnOwnedWeaponInTheSlot()
	{
		string[] weapon = FirstEnergyWeapon();
		string slot1 = WeaponOfStatus("3");
		// Owned in the save, and the main menu started again to read it.
		string[] lines = Save("weapon.txt").Split('\n');
		for (int i = 0; i < lines.Length; i++)
			if (lines[i] == string.Join(",", weapon))
			{
				weapon[1] = "2";
				lines[i] = string.Join(",", weapon);
			}
		File.WriteAllText(Path.Combine(folder, "weapon.txt"), string.Join("\n", lines));
		Host.Start(folder);
		OpenShop();

		// The energy tab, shop button 1, equip.
		Assert.Contains("scene 3", Run("tap 350 370", "tap 150 310", "tap 700 60"));
		Assert.Equal("3", Weapon(weapon[2])[1]);
		Assert.Equal("2", Weapon(slot1)[1]);
		Assert.Contains("text info_text13 \"" + weapon[2] + "\"", Run("wait 30", "show"));
	}
}
