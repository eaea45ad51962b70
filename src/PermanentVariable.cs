/*
 * Loads and keeps game data on one component: at Start it stamps the start time, turns music and
 * sound on, and loads the weapon list from a persistent text file, seeding that file from a
 * bundled default when it is absent. It then parses the bundled enemy and stage-enemy tables. Each
 * table is comma-separated text with one record per '\n'-separated line, and blank lines are
 * skipped. Weapon and stage-enemy rows go to managers sized by line count, while enemy rows fill
 * enemyData directly, and saveWeapons writes the weapon rows back to the same file.
 */
using System;
using System.IO;
using UnityEngine;

[Serializable]
public class PermanentVariable : MonoBehaviour
{
	public WeaponManager weaponManager;
	public EnemyManager enemyManager;
	public EnemyData[] enemyData;
	public int clearLevel;
	public int clearReward;
	public int clearXPBonus;
	public int timeBonus;
	public int survivalReward;
	public string[] unlock;
	public int currentStage;
	public bool musicOn;
	public bool soundOn;
	public int startTime;

	public PermanentVariable()
	{
		unlock = new string[3];
	}

	public virtual void Start()
	{
		DateTime time = System.DateTime.Now;
		// Seconds since local midnight; at 13:05:20 this is 46800 + 300 + 20 = 47120.
		startTime = (time.Hour * 60 * 60) + (time.Minute * 60) + time.Second;
		musicOn = true;
		soundOn = true;
		// Weapons load first and read weapon.txt from persistent storage; on a first launch the
		// defaults are written there first.
		if (File.Exists(Application.persistentDataPath + "/weapon.txt"))
			loadWeapons ();
		else
			resetWeaponData ();
		loadEnemyData ();
		loadStageEnemy ();
	}

	public virtual void loadEnemyData()
	{
		TextAsset asset = (TextAsset) Resources.Load("Player/enemy", typeof(TextAsset));
		var reader = new StringReader(asset.text);
		string data = reader.ReadToEnd ();
		reader.Close ();
		string[] rawdata = data.Split (new char[] {'\n'});
		string[] details = null;
		// Text ending in '\n' splits into an extra empty last piece, so Length - 1 gives one slot
		// per line; the piece after the last '\n' is not read. Columns map in order: id, name,
		// prefab, health, moveSpeed, attackSpeed, damage, stun, givecr, givexp.
		enemyData = new EnemyData[rawdata.Length - 1];
		for (int i = 0; i < rawdata.Length - 1; i++) {
			// A blank line leaves its enemyData slot null, which getEnemyIndexById skips.
			if(!rawdata[i].Trim().Equals(string.Empty))
			{
				details = rawdata[i].Split(new char[] {','});
				enemyData[i] = new EnemyData();
				enemyData[i].id = int.Parse(details[0]);
				enemyData[i].name = details[1];
				enemyData[i].prefab = details[2];
				enemyData[i].health = int.Parse(details[3]);
				enemyData[i].moveSpeed = int.Parse(details[4]);
				enemyData[i].attackSpeed = int.Parse(details[5]);
				enemyData[i].damage = int.Parse(details[6]);
				enemyData[i].stun = float.Parse(details[7]);
				enemyData[i].givecr = int.Parse(details[8]);
				enemyData[i].givexp = int.Parse(details[9]);
			}
		}
	}

	/// <summary>
	/// Linear scan that returns the array slot of the first record with this id, or -1 when none
	/// matches.
	/// </summary>
	public virtual int getEnemyIndexById(int id)
	{
		for( int i=0; i<enemyData.Length; i++ )
		{
			if(enemyData[i] != null && enemyData[i].id == id){
				return i;
			}
		}
		return -1;
	}

	public virtual void loadStageEnemy()
	{
		TextAsset asset = (TextAsset) Resources.Load("Stage/stageenemy", typeof(TextAsset));
		var reader = new StringReader(asset.text);
		string data = reader.ReadToEnd ();
		reader.Close ();
		string[] rawdata = data.Split (new char[] {'\n'});		
		this.enemyManager = new EnemyManager(rawdata.Length - 1);
		for (int i = 0; i < rawdata.Length - 1; i++) {
			if(!rawdata[i].Trim().Equals(string.Empty))
				getStageEnemyInfo(rawdata[i].Trim());
		}
	}

	public virtual void getStageEnemyInfo(string data)
	{
		string[] info = data.Split (new char[] {','});
		this.enemyManager.insertStageEnemy (info);
	}

	public virtual void loadWeapons()
	{
		StreamReader reader = File.OpenText (Application.persistentDataPath + "/weapon.txt");
		string data = reader.ReadToEnd ();
		reader.Close ();
		string[] rawdata = data.Split (new char[] {'\n'});		
		this.weaponManager = new WeaponManager(rawdata.Length - 1);
		for (int i = 0; i < rawdata.Length - 1; i++) {
			if(!rawdata[i].Trim().Equals(string.Empty))
				getWeaponInfo(rawdata[i].Trim());
		}
	}

	public virtual void saveWeapons()
	{
		string data = null;
		// Overwrites weapon.txt and needs weaponManager already built by loadWeapons; weapons
		// whose raw data is blank are left out.
		StreamWriter sw = new StreamWriter (Application.persistentDataPath + "/weapon.txt");
		for (var i = 0; i < this.weaponManager.weapon.Length; i++) {
			data = this.weaponManager.getRawData(i);
			if(!data.Trim().Equals(string.Empty))
				sw.WriteLine (data);
		}
		sw.Flush ();

		sw.Close ();
	}

	public virtual void resetWeaponData()
	{
		TextAsset asset = (TextAsset) Resources.Load("Shop/weaponDefault", typeof(TextAsset));
		var reader = new StringReader(asset.text);
		string data = reader.ReadToEnd ();
		reader.Close ();
		string[] rawdata = data.Split (new char[] {'\n'});

		StreamWriter sw = new StreamWriter (Application.persistentDataPath + "/weapon.txt");
		// Each piece is written with its own newline, so a default of "a\nb\n" becomes "a\nb\n\n";
		// loadWeapons then splits that into four pieces, makes three slots and skips the blank
		// one.
		for (int i = 0; i < rawdata.Length; i++) {
			sw.WriteLine (rawdata[i]);
		}
		sw.Flush ();
		sw.Close ();
		loadWeapons ();
	}

	public virtual void getWeaponInfo(string data)
	{
		// The trimmed line is split on commas, and the fields go to insertWeapon as unconverted
		// strings.
		string[] info = data.Split (new char[] {','});
		this.weaponManager.insertWeapon (info);
	}

	public virtual void Update()
	{
	}
}
