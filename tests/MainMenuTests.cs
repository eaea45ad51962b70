/*
 * Starts the host on an empty save folder and checks what that first start writes and loads into
 * the single PermanentVariable. It then checks the taps that reach the stage menu. A second start
 * must read back edits made to weapon.txt.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The start (scene 0): the save written from the defaults, the one PermanentVariable, and the way in.
public class MainMenuTests : SaveFolderTest
{
	[Fact]
	public void FirstStartWritesTheSaveAndTapsIntoTheStageMenu()
	{
		Host.Start(folder);
		Assert.True(File.Exists(Path.Combine(folder, "player1.txt")));
		Assert.True(File.Exists(Path.Combine(folder, "weapon.txt")));
		PermanentVariable permanent = Permanent();
		Assert.NotEmpty(permanent.weaponManager.weapon);
		Assert.NotEmpty(permanent.enemyData);
		Assert.NotEmpty(permanent.enemyManager.enemy);

		var output = new StringWriter();
		Host.Command("tap 400 240", output);
		Host.Command("wait 30", output);
		Rect button = GameObject.Find("Button1").GetComponent<GUITexture>().pixelInset;
		// The first tap passes the title screen. After 30 frames, Button1 is tapped at its centre,
		// and the host prints only the one scene change.
		Host.Command("tap " + (int)(button.x + button.width / 2) + " " + (int)(button.y + button.height / 2), output);

		Assert.Equal("scene 1", output.ToString().Trim());
		Assert.Equal(1, Application.loadedLevel);
		Assert.Same(permanent, Permanent());
		Assert.Single(Engine.Objects, o => o.name == "PermanentVariable");
	}

	[Fact]
	public void NextStartKeepsASavedWeaponsStatusAndUpgradeLevel()
	{
		Host.Start(folder);
		string file = Path.Combine(folder, "weapon.txt");
		string[] lines = File.ReadAllText(file).Split('\n');
		string[] fields = lines[0].Split(',');
		// Swapping 1 and 2 makes the written status differ from the saved one, whatever it was.
		int status = fields[1] == "1" ? 2 : 1;
		int weaponLvl = int.Parse(fields[21]) + 1;
		fields[1] = "" + status;
		fields[21] = "" + weaponLvl;
		lines[0] = string.Join(",", fields);
		File.WriteAllText(file, string.Join("\n", lines));

		Host.Start(folder);
		ShopWeapon weapon = Permanent().weaponManager.weapon[0];
		Assert.Equal(status, weapon.status);
		Assert.Equal(weaponLvl, weapon.weaponLvl);
	}
}
