/*
 * Keeps a fixed-size table of shop weapons, filled from string fields and turned back into the
 * same comma-joined form. The stat getters add each reached upgrade level's row of the upgrade
 * table to the base stat. Lookups filter on status: 1 and up lists a weapon by category, 2 and up
 * counts it in the owned percentage, and 3 and up places it in equipment slot status−3.
 */
using UnityEngine;

[System.Serializable]
public class WeaponManager 
{
	public ShopWeapon[] weapon;
	public int counter;
	
	public int currentEquippedWeapon;
	
	public WeaponManager (int size)
	{
		weapon = new ShopWeapon[size];
		currentEquippedWeapon = -1;
	}
	
	/// <summary>
	/// Fills the next free slot and ignores rows once the table is full. It reads at least 84
	/// fields: 24 fixed ones plus 10 levels of 6 upgrade values, in the same order getRawData
	/// writes them.
	/// </summary>
	public virtual void insertWeapon (string[] weaponData)
	{
		if (counter >= weapon.Length)
			return;
		
		weapon[counter] = new ShopWeapon();
		weapon[counter].id = int.Parse(weaponData[0]);
		weapon[counter].status = int.Parse(weaponData[1]);
		weapon[counter].weaponName = weaponData[2];
		weapon[counter].weaponNick = weaponData[3];
		weapon[counter].weaponCategoryText = weaponData[4];
		weapon[counter].weaponCategory = int.Parse(weaponData[5]);
		weapon[counter].weaponLevel = int.Parse(weaponData[6]);
		weapon[counter].weaponType = int.Parse(weaponData[7]);
		weapon[counter].prefab = weaponData[8];
		weapon[counter].particle = weaponData[9];
		weapon[counter].sound = weaponData[10];
		weapon[counter].weaponBigIcon = weaponData[11];
		weapon[counter].weaponPrice =  int.Parse(weaponData[12]);
		weapon[counter].ammoPrice = int.Parse(weaponData[13]);
		weapon[counter].maxAmmo = int.Parse(weaponData[14]);
		weapon[counter].damage = int.Parse(weaponData[15]);
		weapon[counter].shots = int.Parse(weaponData[16]);
		weapon[counter].reloadSpeed = float.Parse(weaponData[17]);
		weapon[counter].bulletSpeed = int.Parse(weaponData[18]);
		weapon[counter].lifeTime = float.Parse(weaponData[19]);
		weapon[counter].weight = int.Parse(weaponData[20]);
		weapon[counter].weaponLvl = int.Parse(weaponData[21]);
		
		weapon[counter].baseUpgradeCost = int.Parse(weaponData[22]);
		weapon[counter].levelCostMultiplier = float.Parse(weaponData[23]);
		
		// Row x holds level x+1's bonuses. The columns are max ammo, damage, shots, reload speed,
		// bullet speed and weight, matching the column indices the getters read.
		weapon[counter].upgrade = new float[10,6];
		for (var x = 0; x < 10; x++)
			for (var y = 0; y < 6; y++)
				weapon[counter].upgrade[x,y] = float.Parse(weaponData[24 + (x*6) + y]);
		
		counter++;
	}
	
	public virtual string addData (string raw, string addedData)
	{
		return raw + "," + addedData;
	}
	
	/// <summary>
	/// Returns null past the end of the table and an empty string for id 0. Otherwise it writes
	/// fields in insertWeapon's order, so its output can be parsed back in.
	/// </summary>
	public virtual string getRawData (int index)
	{
		if (index >= weapon.Length)
			return null;
		
		var raw = "";
		
		if (weapon[index].id == 0)
			return "";
		
		raw = addData("" + weapon[index].id, "" + weapon[index].status);
		raw = addData(raw, weapon[index].weaponName);
		raw = addData(raw, weapon[index].weaponNick);
		raw = addData(raw, weapon[index].weaponCategoryText);
		raw = addData(raw, "" + weapon[index].weaponCategory);
		raw = addData(raw, "" + weapon[index].weaponLevel);
		raw = addData(raw, "" + weapon[index].weaponType);
		raw = addData(raw, weapon[index].prefab);
		raw = addData(raw, weapon[index].particle);
		raw = addData(raw, weapon[index].sound);
		raw = addData(raw, weapon[index].weaponBigIcon);
		raw = addData(raw, "" + weapon[index].weaponPrice);
		raw = addData(raw, "" + weapon[index].ammoPrice);
		raw = addData(raw, "" + weapon[index].maxAmmo);
		raw = addData(raw, "" + weapon[index].damage);
		raw = addData(raw, "" + weapon[index].shots);
		raw = addData(raw, "" + weapon[index].reloadSpeed);
		raw = addData(raw, "" + weapon[index].bulletSpeed);
		raw = addData(raw, "" + weapon[index].lifeTime);
		raw = addData(raw, "" + weapon[index].weight);
		raw = addData(raw, "" + weapon[index].weaponLvl);
		
		raw = addData(raw, "" + weapon[index].baseUpgradeCost);
		raw = addData(raw, "" + weapon[index].levelCostMultiplier);
		
		for (var x = 0; x < 10; x++)
			for (var y = 0; y < 6; y++)
				raw = addData(raw, "" + weapon[index].upgrade[x,y]);
		
		return raw;
	}
	
	/// <summary>
	/// Category 3 weapons get 0. Otherwise the result is the base plus column 0 of the first
	/// weaponLvl rows, truncated at each step: base 30 with bonuses 5.5 and 4 gives 35, then 39.
	/// weaponLvl must not exceed 10.
	/// </summary>
	public virtual int getMaxAmmo (int index)
	{
		var value = 0;
		
		if (weapon[index].weaponCategory == 3)
			return value;
			
		value = weapon[index].maxAmmo;
		for (var x = 0; x < weapon[index].weaponLvl; x++)
			value = (int)(value + weapon[index].upgrade[x,0]);
		
		return value;
	}
	
	public virtual int getDamage (int index)
	{
		var value = 0;
		
		value = weapon[index].damage;
		for (var x = 0; x < weapon[index].weaponLvl; x++)
			value = (int)(value + weapon[index].upgrade[x,1]);
		
		return value;
	}
	
	public virtual int getShots (int index)
	{
		var value = 0;
		
		value = weapon[index].shots;
		for (var x = 0; x < weapon[index].weaponLvl; x++)
			value = (int)(value + weapon[index].upgrade[x,2]);
		
		return value;
	}
	
	/// <summary>
	/// This getter alone stays a float, so fractional bonuses are kept rather than truncated.
	/// </summary>
	public virtual float getReloadSpeed (int index)
	{
		var value = 0.0f;
		
		value = weapon[index].reloadSpeed;
		for (var x = 0; x < weapon[index].weaponLvl; x++)
			value += weapon[index].upgrade[x,3];
		
		return value;
	}
	
	public virtual int getBulletSpeed (int index)
	{
		var value = 0;
		
		value = weapon[index].bulletSpeed;
		for (var x = 0; x < weapon[index].weaponLvl; x++)
			value = (int)(value + weapon[index].upgrade[x,4]);
		
		return value;
	}
	
	public virtual int getWeight (int index)
	{
		var value = 0;
		
		value = weapon[index].weight;
		for (var x = 0; x < weapon[index].weaponLvl; x++)
			value = (int)(value + weapon[index].upgrade[x,5]);
		
		return value;
	}
	
	/// <summary>
	/// Returns the first slot with a matching id, or -1 if there is none.
	/// </summary>
	public virtual int getIndexById (int id)
	{		
		for (var index = 0; index < weapon.Length; index++)
			if (weapon[index].id == id)
				return index;
		return -1;
	}
	
	/// <summary>
	/// Joins matching indices as "2,5,", so splitting leaves an empty last entry. That is why the
	/// array is sized Length-1 and the loop stops at counter-1. When nothing matches, the result is
	/// null, not an empty array.
	/// </summary>
	public virtual int[] getWeaponByCategory (int category, int level)
	{
		var x = 0;
		
		var temp = "";
		for (x = 0; x < weapon.Length; x++)
			if (weapon[x].status >= 1 && weapon[x].weaponCategory == category && weapon[x].weaponLevel == level)
				temp += x + ",";
		
		var counter = 0;
		
		string[] indexes = null;
		if (!temp.Equals(""))
		{
			indexes = temp.Split(new char[] {','});
			counter = indexes.Length;
		}
		else
			counter = 0;
		
		int[] availableWeapons = null;
		
		if (counter > 0)
			availableWeapons = new int[indexes.Length-1];
		
		for (x = 0; x < counter-1; x++)
			availableWeapons[x] = int.Parse(indexes[x]);
		
		return availableWeapons;
	}
	
	/// <summary>
	/// Slots default to -1. Statuses 3 to 6 map to slots 0 to 3, and a later index overwrites an
	/// earlier one in the same slot.
	/// </summary>
	public virtual int[] getPlayerEquippedWeapon ()
	{
		var x = 0;
		var equippedId = new int[4];
		
		for (x = 0; x < 4; x++)
			equippedId[x] = -1;
		
		for (x = 0; x < weapon.Length; x++)
			if (weapon[x].status >= 3)
				equippedId[weapon[x].status - 3] = x;
		
		return equippedId;
	}
	
	/// <summary>
	/// Counts only weapons with an id above 0. The percentage rounds down, so 2 owned out of 3
	/// gives 66. It returns 0 when the category has none.
	/// </summary>
	public virtual int getOwnedWeaponPercentage (int category)
	{
		var x = 0;
		var size = 0;
		var owned = 0;
		
		for (x = 0; x < weapon.Length; x++)
			if (weapon[x].id > 0 && weapon[x].weaponCategory == category)
			{
				if (weapon[x].status >= 2)
					owned++;
				size++;
			}
		
		if (size == 0)
			return 0;
		
		return ((owned*100)/size);
	}
}
