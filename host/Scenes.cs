// The scenes 0-15 as the Unity project held them (README.md "Start"): a "Main Camera" with an
// AudioSource and the scene's scripts, and a blank GUITexture or GUIText object for every name the
// scripts look up with GameObject.Find. "name*N" stands for name1 ... nameN.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Registers a builder for each scene index from 0 to 15, and the engine runs it every time that
/// scene loads, so each load makes fresh objects. A builder adds the camera with the scene's
/// scripts, then one GUITexture object per name in the first list and one GUIText object per name
/// in the second, in list order, then any extra objects. Names expands "name*N", so one short
/// string lists many elements.
/// </summary>
static class Scenes
{
	public static void Register()
	{
		// Initialize is added before MainMenu, and the engine starts components in the order they
		// were added, so Initialize's Start runs first.
		Scene(0, new[] { typeof(Initialize), typeof(MainMenu) },
			"Background Title Menu1 Menu2 CompanyMenu Button*5",
			"menu_text*5 company_text touch_text percentage", Music);
		Scene(1, new[] { typeof(StageMenu) },
			"Background galaxy stage1 stage2 stage_text selectbutton*12 button button2 planet*5",
			"stage_name selecttext*12 statustext*12 back_text equip_text percentage planettext*10");
		Scene(2, new[] { typeof(Loading) }, "Background", "Loading");
		// upgradebutton and upgradebutton*6 give seven distinct objects: upgradebutton, then
		// upgradebutton1 to upgradebutton6.
		Scene(3, new[] { typeof(EquipMenu) },
			"Background equip1 equip2 equip_text gun1 gun2 gun3 melee recoverbutton upgradebutton upgrade_menu upgradebutton*6"
			+ " medal_unlocked_bg button button2 weaponbutton*4 equip_button*4",
			"recover_text upgrade_text player_name armor_upgrade_text added_value*6 ap_text*6 upgrade_text*6 medal_unlcoked_text"
			+ " back_text close_text percentage info_text*17 info_value*13 weaponbutton_text*4");
		Scene(4, new[] { typeof(ShopMenu) },
			"Background shop1 close_button bg_shopgun2 bg_shopmelee2 typebutton*3 shoptab*3 shopbutton*5 gun_icon*5 scrollbutton*2"
			+ " medal_unlocked_bg control_button*3",
			"title close_text cash cash_value type_text*3 tab_text*3 item_text*5 item_price_text*5 percentage medal_unlcoked_text"
			+ " info_text*6 info_value*10 control_text*3");
		Scene(5, new[] { typeof(SettingMenu) }, "Background setting1 close_button button*7",
			"close_text setting_text percentage info_text*5 button_text*7");
		Scene(6, new[] { typeof(MedalMenu) },
			"Background close_button medal1 medal_text medal_bar scroll_button1 scroll_button2 award*12 locked*12 medal2 medal_image"
			+ " medal_unlocked_bg",
			"close_text title1_*12 title2_*12 medal_title medal_desc medal_press medal_unlcoked_text percentage");
		// The supply menu's elements, all disabled: Control.Start loads this scene additively and adds
		// SupplyMenu to the stage's camera.
		Scene(7, null,
			"Background equip1 equip2 supply_text gun1 gun2 gun3 melee recoverbutton upgrade_menu upgradebutton*6 button button2"
			+ " weaponbutton*3",
			"recover_text player_name armor_upgrade_text added_value*6 ap_text*6 upgrade_text*6 back_text close_text percentage"
			+ " info_text*17 info_value*13 weaponbutton_text*3 price_text*4");
		Scene(8, new[] { typeof(CreditsMenu) }, "Background close_button credits2 credit_text credit", "close_text percentage");
		Scene(9, new[] { typeof(WinMenu) }, "Background win", "stage_text info_text*10 info_value*11 percentage");
		Scene(10, new[] { typeof(LoseMenu) }, "Background Lose longbutton*2", "stage_text info_text*6 info_value*4 percentage");
		// The stages (snow, desert, swamp, lava, alien): the player and enemies come from prefabs.
		for (int i = 11; i <= 15; i++)
			Scene(i, new[] { typeof(MapTiles) },
				"ControllerL ControllerR LeftAnalog RightAnalog WeaponMenu Switch Pause Supply MidBar TopBar PauseMenu pausebutton*4"
				+ " medal_unlocked_bg help_bg help_button*2 Health",
				"ammo_text ammo_no_text nick switch_text1 switch_text2 weapon_name ready_text pause_button_text supply_button_text"
				+ " cash_no_text cash_text clear_no_text clear_text level_no_text level_text stage_no_text stage_text xp_no_text xp_text"
				+ " sec_no_text sec_text pausetext*2 pausebuttontext*4 medal_unlcoked_text help_text*8", View);
	}

	/// <summary>
	/// mainMenuMusic is set here, before any frame, and the engine calls Start only inside a frame,
	/// so BgMusic's Start already sees it true. The Music object has its own AudioSource beside the
	/// camera's.
	/// </summary>
	static void Music()
	{
		var music = new GameObject("Music");
		music.AddComponent<AudioSource>();
		music.AddComponent<BgMusic>().mainMenuMusic = true;
	}

	static void View()
	{
		new GameObject("View").AddComponent<OTView>();
	}

	// No scripts: no camera, and every element starts disabled.
	static void Scene(int index, Type[] scripts, string textures, string texts, Action more = null)
	{
		// This only stores the builder; LoadScene, and LoadLevelAdditive for scene 7, run it
		// later.
		Engine.RegisterScene(index, () =>
		{
			if (scripts != null)
			{
				var camera = new GameObject("Main Camera");
				camera.AddComponent<AudioSource>();
				foreach (Type script in scripts)
					camera.AddComponent(script);
			}
			// Host's show lists only enabled elements, so a disabled one stays out of its output
			// until a script enables it.
			foreach (string name in Names(textures))
				new GameObject(name).AddComponent<GUITexture>().enabled = scripts != null;
			foreach (string name in Names(texts))
				new GameObject(name).AddComponent<GUIText>().enabled = scripts != null;
			// This runs after the named elements exist, so its objects come last in the engine's
			// object list.
			more?.Invoke();
		});
	}

	/// <summary>
	/// Splits on single spaces: "button*3" yields button1, button2 and button3, a plain word yields
	/// itself, and "*0" yields nothing.
	/// </summary>
	static IEnumerable<string> Names(string list)
	{
		foreach (string word in list.Split(' '))
		{
			// Everything before the star is the stem, so "title1_*12" gives title1_1 to title1_12.
			int star = word.IndexOf('*');
			if (star < 0)
				yield return word;
			else
				for (int i = 1; i <= int.Parse(word.Substring(star + 1)); i++)
					yield return word.Substring(0, star) + i;
		}
	}
}
