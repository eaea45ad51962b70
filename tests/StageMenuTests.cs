/*
 * Covers the stage menu and the lost and won screens by feeding the host taps, waits and keys.
 * Each case first sets the save's highest cleared stage. Results are read from GUI texts, from the
 * PermanentVariable and from the scene changes the host prints to output.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

// The stage menu (scene 1), the lost (10) and won (9) screens, driven through the host's commands.
public class StageMenuTests : SaveFolderTest
{
	// A save made from the default player file with line 16 (highest cleared stage) changed,
	// then the host started on it.
	void StartWithClearedStage(int cleared)
	{
		string[] lines = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources/Player/playerDefault.txt")).Split('\n');
		lines[16] = cleared.ToString();
		File.WriteAllText(Path.Combine(folder, "player1.txt"), string.Join("\n", lines));
		Host.Start(folder);
	}

	static StageMenu Menu()
	{
		return (StageMenu)GameObject.Find("Main Camera").GetComponent("StageMenu");
	}

	static string Text(string name)
	{
		return ((GUIText)GameObject.Find(name).GetComponent(typeof(GUIText))).text;
	}

	// Opens the stage menu on a save cleared up to stage 13 and waits until the planets are out.
	void OpenStageMenu()
	{
		StartWithClearedStage(13);
		Engine.LoadScene(1);
		// The planets need 150 frames to come out. buttonReady is checked so later taps are not
		// lost to the opening.
		Run("wait 150");
		Assert.True(Menu().buttonReady);
	}

	[Fact]
	public void ClearedTo13_Planet2Opens_Stage14Starts()
	{
		OpenStageMenu();

		TapOn("planet2");
		Run("wait 60");
		Assert.False(GameObject.Find("galaxy").GetComponent<GUITexture>().enabled);
		// With stage 13 cleared, planet 2's page lists stage 14 as Open in its second slot and
		// stage 13 as Cleared in its first.
		Assert.Equal("Stage 14", Text("selecttext2"));
		Assert.Equal("Open", Text("statustext2"));
		Assert.Equal("Cleared", Text("statustext1"));

		TapOn("selectbutton2");
		Run("wait 2");

		Assert.Equal(14, Permanent().currentStage);
		// Choosing sets currentStage and passes through scene 2 before the stage's scene 12 loads,
		// all within two frames.
		Assert.Contains("scene 2\nscene 12", output.ToString().Replace("\r", ""));
		Assert.Equal(12, Application.loadedLevel);
	}

	[Fact]
	public void PlanetsBobbingForTenCycles_StayWithinEightOfTheirPlace()
	{
		OpenStageMenu();
		// After 2400 frames each planet's height may be at most 8.5 from its resting place.
		Run("wait 2400");
		for (int i = 0; i < 5; i++)
			Assert.InRange(Menu().planets[i].pixelInset.y, Menu().planetPos[i][1] - 8.5f, Menu().planetPos[i][1] + 8.5f);
	}

	[Fact]
	public void LockedPlanetAndLockedStage_DoNothing()
	{
		OpenStageMenu();

		TapOn("planet3");
		Run("wait 30");
		// Planet 3 is locked for this save, so the galaxy view stays up.
		Assert.True(GameObject.Find("galaxy").GetComponent<GUITexture>().enabled);

		TapOn("planet2");
		Run("wait 60");
		Assert.Equal("Locked", Text("statustext4"));
		TapOn("selectbutton4");
		Run("wait 2");

		Assert.Equal(1, Application.loadedLevel);
		// The locked slot neither loads a scene nor sets currentStage, which keeps its default 0.
		Assert.Equal(0, Permanent().currentStage);
	}

	[Fact]
	public void Back_ClosesThePageToThePlanets_ThenEscapeLeavesToMainMenu()
	{
		OpenStageMenu();
		TapOn("planet2");
		Run("wait 60");

		TapOn("button");
		Run("wait 1");
		Assert.True(GameObject.Find("galaxy").GetComponent<GUITexture>().enabled);
		Assert.False(GameObject.Find("selectbutton1").GetComponent<GUITexture>().enabled);
		Assert.False(GameObject.Find("stage_name").GetComponent<GUIText>().enabled);

		// The page opens anew: its buttons rise again and take taps.
		Run("wait 150");
		TapOn("planet2");
		Run("wait 60");
		Assert.True(Menu().buttonReady);
		Assert.True(GameObject.Find("statustext1").GetComponent<GUIText>().enabled);

		// The first escape closes the reopened page. Once the planets are back, a second escape
		// leaves for the main menu.
		Run("key escape");
		Run("wait 150");
		Run("key escape");
		Run("wait 1");

		Assert.Equal(0, Application.loadedLevel);
	}

	[Fact]
	public void Lose_RetryAfterTwoSeconds_ReloadsTheSameStage()
	{
		StartWithClearedStage(13);
		Permanent().currentStage = 14;
		Engine.LoadScene(10);

		TapOn("longbutton1");
		Run("wait 1");
		// A retry tap in the lost screen's first frame is ignored. After 60 more frames the same
		// tap reloads stage 14 through scene 2 into scene 12.
		Assert.Equal(10, Application.loadedLevel);

		Run("wait 60");
		TapOn("longbutton1");
		Run("wait 1");

		Assert.Equal(14, Permanent().currentStage);
		Assert.Contains("scene 2\nscene 12", output.ToString().Replace("\r", ""));
	}

	[Fact]
	public void Win_ShowsTheRewards_TapAfterTwoSecondsOpensTheStagePage()
	{
		StartWithClearedStage(14);
		PermanentVariable permanent = Permanent();
		permanent.currentStage = 14;
		permanent.clearLevel = 14;
		permanent.clearReward = 350;
		permanent.clearXPBonus = 120;
		permanent.timeBonus = 15;
		permanent.survivalReward = 40;
		permanent.unlock = new string[] { "Shotgun", "", "" };
		Engine.LoadScene(9);
		Run("wait 1");
		Run("show");

		// The won screen shows the PermanentVariable's values as set, with cr or xp appended, and
		// the first unlock name.
		string shown = output.ToString();
		Assert.Contains("text stage_text \"Stage 14 Clear!!\"", shown);
		Assert.Contains("text info_value5 \"350cr\"", shown);
		Assert.Contains("text info_value6 \"120xp\"", shown);
		Assert.Contains("text info_value7 \"15xp\"", shown);
		Assert.Contains("text info_value8 \"40cr\"", shown);
		Assert.Contains("text info_value9 \"Shotgun\"", shown);

		Run("wait 60");
		Run("tap 400 240");
		Run("wait 60");

		// A tap after 60 frames returns to the stage menu with planet 2's page already open.
		// clearLevel 14 makes stage 15, in the third slot, Open.
		Assert.Equal(1, Application.loadedLevel);
		Assert.False(GameObject.Find("galaxy").GetComponent<GUITexture>().enabled);
		Assert.Equal("Planet 2", Text("stage_name"));
		Assert.Equal("Open", Text("statustext3"));
	}
}
