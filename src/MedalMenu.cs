/*
 * Shows the medal screen. Start positions each GUI element from an 800x480 layout scaled to the
 * screen, reads the player's save file and the medal list, then shows page 0. Each frame, Update
 * slides the panel in and handles taps for paging, opening a medal's description and closing. Once
 * a second it checks the play-time medals against saved plus current time, and newly unlocked
 * medals pass through a five-place queue to a banner. Closing writes the unlocked medals and total
 * play time back to the save file, then loads scene 0 asynchronously while a dotted loading text
 * animates.
 */
using System;
using System.IO;
using UnityEngine;

[System.Serializable]
public class Medal
{
	/// <summary>
	/// These four fields are filled in this order from one comma-separated line of the Stage/medal
	/// resource, so none of them can contain a comma.
	/// </summary>
	public String title1;
	public String title2;
	public String image;
	public String description;
}

[System.Serializable]
public partial class MedalMenu : MonoBehaviour
{
	public bool firstTime = true;
	public GUITexture background;
	public GUITexture closeButton;
	public GUITexture medalText;
	public GUITexture medalMenu1;
	public GUITexture medalMenu2;
	public GUITexture medalBar;
	public GUITexture scrollButton1;
	public GUITexture scrollButton2;
	public GUITexture[] awards;
	public GUITexture[] locked;
	public GUIText closeText;
	public GUIText[] awardTitle1;
	public GUIText[] awardTitle2;
	public GUIText medalTitle;
	public GUITexture medalImage;
	public GUIText medalDesc;
	public GUIText tapToContinue;
	public int medalTextMaxHeight;
	public int pageNo;
	/// <summary>
	/// The rise speed of medalMenu1 in pixels per second; it is set to the screen height, so its
	/// slide of one screen height takes about one second.
	/// </summary>
	public int speed2;
	public Medal[] medals;
	/// <summary>
	/// Indexed by medal number across all pages, not by slot.
	/// </summary>
	public bool[] medalUnlocked;
	public String[] playerData;
	public int player_time_spent;
	public float checkingTimer;
	public float unlockedMedalTimer;
	/// <summary>
	/// A queue of medal numbers waiting for the banner, oldest first; -1 marks an empty place.
	/// </summary>
	public int[] unlockedMedals;
	public GUITexture medalUnlockBG;
	public GUIText medalUnlockText;
	public GUIText percentage;
	public bool loading;
	public AsyncOperation loadingOperation;
	public SoundPlayer soundPlayer;
	public PermanentVariable permanentVariable;
	
	public virtual void  Start()
	{
		if (firstTime)
		{
			firstTime = false;
			background = updateUIPosition(0, 0, 800, 480, "Background");
			closeButton = updateUIPosition(653, 0, 147, 74, "close_button");
			closeText = updateTextPosition(685, 25, "close_text");
			// medalMenu1 starts a full screen height below its place and medalText above the
			// screen; updateAnimatedUI slides the first up, then the second down.
			medalMenu1 = updateUIPosition(648, - 480, 152, 480, "medal1");
			medalText = updateUIPosition(740, 480, 50, 251, "medal_text");
			medalBar = updateUIPosition(590, 40, 50, 440, "medal_bar");
			scrollButton1 = updateUIPosition(592, 265, 45, 105, "scroll_button1");
			scrollButton2 = updateUIPosition(592, 110, 45, 105, "scroll_button2");
			awards = new GUITexture[12];
			locked = new GUITexture[12];
			awardTitle1 = new GUIText[12];
			awardTitle2 = new GUIText[12];
			// Sized before loadPlayerDetails runs, since that method sets entries of this array;
			// the 29 places cover medals 0 to 28.
			medalUnlocked = new bool[29];
			for (int jj = 0; jj < 12; jj++)
			{
				// Slots form 3 columns by 4 rows, filled left to right and top to bottom; slot 4
				// is column 1, row 1, at (215, 295).
				awards[jj] = updateUIPosition(25 + 190 * (jj % 3), 405 - 110 * (jj / 3), 150, 38, "award" + (jj + 1));
				awards[jj].enabled = false;
				locked[jj] = updateUIPosition(25 + 190 * (jj % 3), 405 - 110 * (jj / 3), 150, 38, "locked" + (jj + 1));
				locked[jj].enabled = false;
				awardTitle1[jj] = updateTextPosition(30 + 190 * (jj % 3), 390 - 110 * (jj / 3), "title1_" + (jj + 1));
				awardTitle2[jj] = updateTextPosition(30 + 190 * (jj % 3), 380 - 110 * (jj / 3), "title2_" + (jj + 1));
				awardTitle1[jj].enabled = false;
				awardTitle2[jj].enabled = false;
			}
			medalMenu2 = updateUIPosition(108, 151, 585, 179, "medal2");
			medalMenu2.enabled = false;
			medalImage = updateUIPosition(325, 225, 150, 38, "medal_image");
			medalImage.enabled = false;
			medalTitle = updateTextPosition(135, 285, "medal_title");
			medalTitle.enabled = false;
			medalDesc = updateTextPosition(135, 200, "medal_desc");
			medalDesc.enabled = false;
			tapToContinue = updateTextPosition(400, 170, "medal_press");
			tapToContinue.enabled = false;
			unlockedMedals = new int[5];
			for (int jj = 0; jj < 5; jj++)
				unlockedMedals[jj] = - 1;
			medalUnlockBG = updateUIPosition(245, 452, 313, 28, "medal_unlocked_bg");
			medalUnlockText = updateTextPosition(250, 457, "medal_unlcoked_text");
			medalUnlockBG.enabled = false;
			medalUnlockText.enabled = false;
			medalTextMaxHeight = 200 * Constants.screenHeight / 480;
			speed2 = Constants.screenHeight;
			percentage = updateTextPosition(790, 4, "percentage");
			percentage.enabled = false;
			// updateMedalPage reads both medalUnlocked and medals, so loadPlayerDetails and
			// loadMedalText must run before it.
			loadPlayerDetails();
			loadMedalText();
			updateMedalPage(0);
			GameObject permanentVariableObj = GameObject.Find("PermanentVariable");
			if (permanentVariableObj != null)
				permanentVariable = (PermanentVariable) permanentVariableObj.GetComponent("PermanentVariable");
			soundPlayer = new SoundPlayer(audio);
			// With no PermanentVariable object in the scene, sound stays on.
			soundPlayer.setSound(permanentVariable == null || permanentVariable.soundOn);
			soundPlayer.loadSound("RELOAD_SOUND", "Sounds/Reload");
		}
	}
	
	public virtual void  Update()
	{
		if (!loading)
		{
			updateAnimatedUI();
			// The play-time medals are checked once a second; a new one shows on the page and in
			// the banner.
			if (Time.realtimeSinceStartup - checkingTimer >= 1)
			{
				checkingTimer = Time.realtimeSinceStartup;
				checkMedalQualification();
				updateMedalPage(pageNo);
			}
			displayUnlockedMedal();
			// Escape closes the screen the same way as a tap on the close button.
			bool close = Input.GetKeyDown(KeyCode.Escape);
			foreach (Touch touch in Input.touches)
			{
				// Only new touches of the first finger count, so a held touch acts once.
				if (touch.fingerId < 1 && touch.phase == TouchPhase.Began)
				{
					// While the description shows, any tap closes it.
					if (medalMenu2.enabled)
						closeDescription();
					else if (closeButton.pixelInset.Contains(touch.position))
						close = true;
					else if (scrollButton1.pixelInset.Contains(touch.position))
					{
						if (pageNo > 0)
							updateMedalPage(pageNo - 1);
					}
					else if (scrollButton2.pixelInset.Contains(touch.position))
					{
						// A next page opens only while medals remain past this one; with 29
						// medals, pages 0 to 2 open, and from page 2 the test 36 < 29 fails.
						if ((pageNo + 1) * 12 < medals.Length)
							updateMedalPage(pageNo + 1);
					}
					else
					{
						for (int jj = 0; jj < 12; jj++)
						{
							// Only unlocked medals show their award, so only they open a description.
							if (awards[jj].enabled && awards[jj].pixelInset.Contains(touch.position))
							{
								Medal medal = medals[pageNo * 12 + jj];
								medalTitle.text = medal.title1 + " " + medal.title2;
								medalDesc.text = medal.description;
								medalMenu2.enabled = true;
								medalImage.enabled = true;
								medalTitle.enabled = true;
								medalDesc.enabled = true;
								tapToContinue.enabled = true;
							}
						}
					}
				}
			}
			if (close)
			{
				// Saving comes before the scene load so the unlocked list and play time are kept.
				savePlayerDetails();
				soundPlayer.play("RELOAD_SOUND", false);
				loadScreen(0);
			}
		}
		else
		{
			// The dots cycle once a second from the fractional part of the real time: one dot up
			// to a third, two up to two thirds, three after that.
			if (Time.realtimeSinceStartup % 1 <= 0.33f)
				percentage.text = "loading.";
			else if (Time.realtimeSinceStartup % 1 <= 0.66f)
				percentage.text = "loading..";
			else
				percentage.text = "loading...";
		}
	}
	
	/// <summary>
	/// Scales a rectangle from the 800x480 layout to the screen with integer maths, multiplying
	/// before dividing and dropping the fraction; on a 1280-wide screen, x 653 becomes 653*1280/800
	/// = 1044.
	/// </summary>
	public virtual GUITexture updateUIPosition(int x, int y, int w, int h, String objectUpdated)
	{
		int x_new = x * Constants.screenWidth / 800;
		int y_new = y * Constants.screenHeight / 480;
		int w_new = w * Constants.screenWidth / 800;
		int h_new = h * Constants.screenHeight / 480;
		GUITexture tempObj = (GUITexture) GameObject.Find(objectUpdated).GetComponent(typeof(GUITexture));
		tempObj.pixelInset = new Rect(x_new, y_new, w_new, h_new);
		return tempObj;
	}
	
	/// <summary>
	/// Applies the same scaling as updateUIPosition, but only to the text's offset.
	/// </summary>
	public virtual GUIText updateTextPosition(int x, int y, String objectUpdated)
	{
		int x_new = x * Constants.screenWidth / 800;
		int y_new = y * Constants.screenHeight / 480;
		GUIText tempObj = (GUIText) GameObject.Find(objectUpdated).GetComponent(typeof(GUIText));
		tempObj.pixelOffset = new Vector2(x_new, y_new);
		return tempObj;
	}
	
	public virtual void  loadMedalText()
	{
		TextAsset medalFile = (TextAsset) Resources.Load("Stage/medal", typeof(TextAsset));
		StringReader reader = new StringReader(medalFile.text);
		String content = reader.ReadToEnd();
		reader.Close();
		// The array and the loop leave out the last piece, which is empty when the file ends in a
		// newline; a blank line leaves its place null.
		String[] lines = content.Split(new char[]{'\n'});
		String[] values = null;
		medals = new Medal[lines.Length - 1];
		for (int jj = 0; jj < lines.Length - 1; jj++)
		{
			if (!lines[jj].Trim().Equals(String.Empty))
			{
				values = lines[jj].Split(new char[]{','});
				medals[jj] = new Medal();
				medals[jj].title1 = values[0];
				medals[jj].title2 = values[1];
				medals[jj].image = values[2];
				medals[jj].description = values[3];
			}
		}
	}
	
	/// <summary>
	/// Page N shows medals 12N to 12N+11: an unlocked one as its award with its two titles, a
	/// locked one as a lock, and nothing for the places past the last medal.
	/// </summary>
	public virtual void  updateMedalPage(int page)
	{
		pageNo = page;
		for (int jj = 0; jj < 12; jj++)
		{
			// For example, page 1, slot 3 is medal 15.
			int medal = page * 12 + jj;
			bool inList = medal < medals.Length;
			bool unlocked = inList && medalUnlocked[medal];
			awards[jj].enabled = unlocked;
			awardTitle1[jj].enabled = unlocked;
			awardTitle2[jj].enabled = unlocked;
			locked[jj].enabled = inList && !unlocked;
			if (unlocked)
			{
				awardTitle1[jj].text = medals[medal].title1;
				awardTitle2[jj].text = medals[medal].title2;
			}
		}
	}
	
	public virtual void  updateAnimatedUI()
	{
		int goto_position = 0;
		int new_speed = 0;
		// medalMenu1 rises first; medalText moves only once the panel is in place.
		if (medalMenu1.pixelInset.top < 0)
		{
			goto_position = (int) medalMenu1.pixelInset.top;
			// The panel moves by speed2 times the frame time and stops at 0, so it never
			// overshoots.
			goto_position = (int) (goto_position + speed2 * Time.deltaTime);
			if (goto_position > 0)
				goto_position = 0;
			medalMenu1.pixelInset = new Rect(medalMenu1.pixelInset.left, goto_position, medalMenu1.pixelInset.width, medalMenu1.pixelInset.height);
		}
		else if (medalText.pixelInset.top > medalTextMaxHeight)
		{
			goto_position = (int) medalText.pixelInset.top;
			// medalText eases down by an eighth of its remaining distance each frame, by at least
			// 1 pixel; at a height of 480, a gap of 280 gives a step of 35, then a gap of 245
			// gives 30.
			new_speed = (int) (((float) (medalText.pixelInset.top - medalTextMaxHeight)) / 8);
			if (new_speed < 1)
				new_speed = 1;
			goto_position -= new_speed;
			if (goto_position <= medalTextMaxHeight)
				goto_position = medalTextMaxHeight;
			medalText.pixelInset = new Rect(medalText.pixelInset.left, goto_position, medalText.pixelInset.width, medalText.pixelInset.height);
		}
	}
	
	public virtual void  savePlayerDetails()
	{
		StreamWriter sw = new StreamWriter(Application.persistentDataPath + "/player1.txt");
		playerData[17] = String.Empty;
		for (int jj = 0; jj < medalUnlocked.Length; jj++)
			if (medalUnlocked[jj])
				playerData[17] = playerData[17] + jj + ",";
		System.DateTime dateTime = System.DateTime.Now;
		// Seconds since midnight; a negative difference means midnight passed since startTime, so
		// a day is added: a start of 86000 and a now of 100 give 500.
		int currentSecond = dateTime.Hour * 60 * 60 + dateTime.Minute * 60 + dateTime.Second;
		int time_diff = currentSecond - permanentVariable.startTime;
		if (time_diff < 0)
			time_diff += 24 * 60 * 60;
		// Moving startTime to now keeps this span from being counted again by a later save or
		// medal check.
		permanentVariable.startTime = currentSecond;
		player_time_spent += time_diff;
		if (player_time_spent > 9999999)
			player_time_spent = 9999999;
		playerData[19] = String.Empty + player_time_spent;
		// The last piece follows the file's last newline, so it is written without one.
		for (int jj = 0; jj < playerData.Length - 1; jj++)
			sw.WriteLine(playerData[jj]);
		sw.Write(playerData[playerData.Length - 1]);
		sw.Flush();
		sw.Close();
	}
	
	public virtual void  loadPlayerDetails()
	{
		StreamReader fileReader = File.OpenText(Application.persistentDataPath + "/player1.txt");
		String fileContents = fileReader.ReadToEnd();
		fileReader.Close();
		// All pieces are kept, including any after a final newline, so savePlayerDetails writes
		// back the same number of lines.
		playerData = fileContents.Split(new char[]{'\n'});
		String medalList = playerData[17];
		String[] medalData = medalList.Split(new char[]{','});
		// The list ends with a comma, so its last piece is empty and skipped: "6,7," unlocks 6 and
		// 7, and an empty list unlocks nothing.
		for (int jj = 0; jj < medalData.Length - 1; jj++)
			medalUnlocked[int.Parse(medalData[jj])] = true;
		player_time_spent = int.Parse(playerData[19]);
	}
	
	public virtual void  closeDescription()
	{
		medalMenu2.enabled = false;
		medalTitle.enabled = false;
		medalImage.enabled = false;
		medalDesc.enabled = false;
		tapToContinue.enabled = false;
	}
	
	public virtual void  loadScreen(int screen)
	{
		loading = true;
		percentage.enabled = true;
		// Moving the background to z 2 changes its drawing order against the other GUI elements
		// while the next scene loads.
		background.transform.position = new Vector3(background.transform.position.x, background.transform.position.y, 2);
		loadingOperation = Application.LoadLevelAsync(screen);
	}
	
	public virtual void  checkMedalQualification()
	{
		int ii = 0;
		System.DateTime dateTime = System.DateTime.Now;
		int currentSecond = dateTime.Hour * 60 * 60 + dateTime.Minute * 60 + dateTime.Second;
		int time_diff = currentSecond - permanentVariable.startTime;
		if (time_diff < 0)
			time_diff += 24 * 60 * 60;
		// Medals 6, 7 and 8 unlock at 1, 12 and 24 hours of play, counting saved time plus time
		// since startTime without adding it to player_time_spent; 3000 saved plus 700 current
		// gives 3700 >= 3600, which unlocks medal 6.
		for (ii = 6; ii <= 8; ii++)
		{
			// Medals already unlocked are skipped, so each one enters the banner queue once.
			if (!medalUnlocked[ii])
			{
				switch (ii)
				{
				case 6:
					if (player_time_spent + time_diff >= 60 * 60)
					{
						medalUnlocked[ii] = true;
						insertUnlockMedal(ii);
					}
					break;
						
				case 7:
					if (player_time_spent + time_diff >= 12 * 60 * 60)
					{
						medalUnlocked[ii] = true;
						insertUnlockMedal(ii);
					}
					break;
						
				case 8:
					if (player_time_spent + time_diff >= 24 * 60 * 60)
					{
						medalUnlocked[ii] = true;
						insertUnlockMedal(ii);
					}
					break;
				}
			}
		}
	}
	
	public virtual void  displayUnlockedMedal()
	{
		// A banner shows for more than 5 seconds; the next queued medal takes its place on the
		// frame after it hides.
		if (!medalUnlockBG.enabled)
		{
			if (unlockedMedals[0] > - 1)
			{
				medalUnlockText.text = medals[unlockedMedals[0]].title1 + " " + medals[unlockedMedals[0]].title2 + " unlocked";
				// Shifting left removes the shown medal and frees the last place.
				for (int i = 1; i < 5; i++)
					unlockedMedals[i - 1] = unlockedMedals[i];
				unlockedMedals[4] = - 1;
				unlockedMedalTimer = Time.realtimeSinceStartup;
				medalUnlockText.enabled = true;
				medalUnlockBG.enabled = true;
			}
		}
		else
		{
			if (Time.realtimeSinceStartup - unlockedMedalTimer > 5)
			{
				medalUnlockText.enabled = false;
				medalUnlockBG.enabled = false;
			}
		}
	}
	
	public virtual void  insertUnlockMedal(int medal)
	{
		// Takes the first empty place; when all five are full, the medal stays unlocked but gets
		// no banner.
		for (int kk = 0; kk < 5; kk++)
		{
			if (unlockedMedals[kk] == - 1)
			{
				unlockedMedals[kk] = medal;
				break;
			}
		}
	}
	
}
