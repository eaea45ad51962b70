/*
 * Drives the settings, medals and credits screens with host commands. The constructor starts the
 * host on a fresh save folder, so each case begins at the main menu with default files. "show"
 * lists every drawn texture and text by name, and the assertions search that list for button
 * states, titles and dialogs.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

// The settings (5), medals (6) and credits (8) screens, run through the host's scenes.
public class MenuTests : SaveFolderTest
{
	public MenuTests()
	{
		Host.Start(folder);
	}

	// Loads the scene as the main menu's button does, and runs its first frame.
	static void Open(int scene)
	{
		Engine.LoadScene(scene);
		Engine.Frame();
	}

	// Runs the typed commands, one a line, and returns what the host printed.
	static string Run(params string[] lines)
	{
		var output = new StringWriter();
		foreach (string line in lines)
			Host.Command(line, output);
		return output.ToString();
	}

	[Fact]
	public void SettingsMusicOffHoldsForTheRun()
	{
		Open(5);
		Assert.Contains("texture button1 ", Run("show"));

		// The tap at 500,320 turns off music only, and its button swaps texture from button1 to
		// button2.
		string shown = Run("tap 500 320", "show");
		Assert.False(Permanent().musicOn);
		Assert.True(Permanent().soundOn);
		Assert.Contains("texture button2 ", shown);
		Assert.DoesNotContain("texture button1 ", shown);

		// The setting survives leaving and reopening the screen because it is kept on the
		// PermanentVariable.
		Assert.Contains("scene 0", Run("key escape", "wait 1"));
		Open(5);
		shown = Run("show");
		Assert.False(Permanent().musicOn);
		Assert.Contains("texture button2 ", shown);
		Assert.DoesNotContain("texture button1 ", shown);
	}

	[Fact]
	public void SettingsResetConfirmedWritesTheDefaults()
	{
		// Fresh from the main menu, both files hold the defaults.
		string player = Save("player1.txt");
		string weapon = Save("weapon.txt");
		// Index 3 of player1.txt is cash. Setting it and blanking the first weapon line makes both
		// files differ from the defaults, so matching them afterwards proves they were rewritten.
		SetLine("player1.txt", 3, "12345");
		SetLine("weapon.txt", 0, "");
		Open(5);

		// The reset button at 350,150 only asks: button6, button7 and their text appear, and
		// nothing is written yet.
		string asked = Run("tap 350 150", "show");
		Assert.Contains("texture button6 ", asked);
		Assert.Contains("texture button7 ", asked);
		Assert.Contains("text button_text6 ", asked);

		string answered = Run("tap 350 100", "show");
		Assert.DoesNotContain("texture button6 ", answered);
		Assert.DoesNotContain("text button_text7 ", answered);
		Assert.Equal(player, Save("player1.txt"));
		Assert.Equal(weapon, Save("weapon.txt"));
	}

	[Fact]
	public void SettingsResetDeclinedLeavesTheSave()
	{
		SetLine("player1.txt", 3, "12345");
		string player = Save("player1.txt");
		string weapon = Save("weapon.txt");
		Open(5);

		// The tap at 500,100 declines, so the dialog closes and both files keep their edits.
		string shown = Run("tap 350 150", "tap 500 100", "show");
		Assert.DoesNotContain("texture button6 ", shown);
		Assert.DoesNotContain("texture button7 ", shown);
		Assert.Equal(player, Save("player1.txt"));
		Assert.Equal(weapon, Save("weapon.txt"));
		// Answered, the reset button asks again.
		Assert.Contains("texture button6 ", Run("tap 350 150", "show"));
	}

	[Fact]
	public void CreditsCloseReachesTheMainMenu()
	{
		Open(8);
		Assert.DoesNotContain("scene 0", Run("wait 30"));
		Assert.Contains("scene 0", Run("tap 700 30", "wait 1"));
		Assert.Equal(0, Application.loadedLevel);
	}

	[Fact]
	public void MedalsShowTheSavedOnesAndCloseSavesThem()
	{
		// Index 17 of player1.txt lists earned medal ids. Id 1 shows in the second slot, whose
		// titles come from row 1 of Stage/medal.
		SetLine("player1.txt", 17, "1,");
		Open(6);

		string shown = Run("show");
		Assert.Contains("texture award2 ", shown);
		Assert.DoesNotContain("texture locked2 ", shown);
		Assert.Contains("texture locked1 ", shown);
		Assert.DoesNotContain("texture award1 ", shown);

		string[] medal = ((TextAsset)Resources.Load("Stage/medal", typeof(TextAsset))).text.Split('\n')[1].Split(',');
		Assert.Contains("text title1_2 \"" + medal[0] + "\"", shown);
		Assert.Contains("text title2_2 \"" + medal[1] + "\"", shown);

		shown = Run("tap 250 420", "show");
		Assert.Contains("texture medal2 ", shown);
		Assert.Contains("text medal_title \"" + medal[0] + " " + medal[1] + "\"", shown);
		Assert.Contains("text medal_desc \"" + medal[3] + "\"", shown);
		Assert.DoesNotContain("texture medal2 ", Run("tap 250 420", "show"));

		SessionOf23Hours();
		Assert.Contains("scene 0", Run("tap 700 30", "wait 1"));
		// Closing keeps the medal list and records at least the 23 hours of the session in index
		// 19.
		Assert.Equal("1,", Save("player1.txt").Split('\n')[17]);
		Assert.True(int.Parse(Save("player1.txt").Split('\n')[19]) >= 23 * 3600);
	}

	// Opened straight, without the PermanentVariable object that scene 0 makes, a screen still
	// starts.
	[Theory]
	[InlineData(1)]
	[InlineData(5)]
	[InlineData(8)]
	[InlineData(10)]
	public void ScreenWithoutThePermanentVariable_StillStarts(int scene)
	{
		UnityEngine.Object.Destroy(GameObject.Find("PermanentVariable"));
		// The object is gone only once a frame has run. The screen then runs 30 frames and creates
		// no new PermanentVariable.
		Engine.Frame();
		Open(scene);
		Run("wait 30");
		Assert.Null(GameObject.Find("PermanentVariable"));
	}

	[Fact]
	public void MedalsLastPageHoldsOnlyTheMedalsLeft()
	{
		Open(6);
		int count = ((TextAsset)Resources.Load("Stage/medal", typeof(TextAsset))).text.Split('\n').Length - 1;
		// Pages hold twelve medals, and last is the final page's index. The taps at 610,150 go one
		// past it and must stay on that page. For example, with 30 medals last is 2 and the page
		// holds 30 - 24 = 6, so locked6 shows and locked7 does not.
		int last = (count - 1) / 12;
		for (int i = 0; i < last + 1; i++)
			Run("tap 610 150");

		string shown = Run("show");
		int left = count - last * 12;
		Assert.Contains("texture locked" + left + " ", shown);
		Assert.DoesNotContain("texture locked" + (left + 1) + " ", shown);
		// The tap at 610,300 steps back to a full page, where slot left + 1 shows again.
		Assert.Contains("texture locked" + (left + 1) + " ", Run("tap 610 300", "show"));
	}
}
