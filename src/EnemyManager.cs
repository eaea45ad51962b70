/*
 * Stores a fixed number of StageEnemy records parsed from token arrays; counter counts filled
 * slots and is the next index written.
 */
using UnityEngine;

[System.Serializable]
public class EnemyManager {
	public StageEnemy[] enemy;
	public int counter=0;
	
	public EnemyManager(int size) {
		enemy = new StageEnemy[size];
	}
	
	public virtual void insertStageEnemy(string[] enemyData) {
		int i;
		// Inserts past capacity are dropped without error.
		if(counter >= enemy.Length)
			return;
		
		// Tokens 0 to 3 fill level, rewardcr, rewardxp and bestTime, tokens 4 to 6 are unlock
		// values, and type tokens follow.
		enemy[counter] = new StageEnemy();
		enemy[counter].level = int.Parse(enemyData[0]);
		enemy[counter].rewardcr = int.Parse(enemyData[1]);
		enemy[counter].rewardxp = int.Parse(enemyData[2]);
		enemy[counter].bestTime = int.Parse(enemyData[3]);
		enemy[counter].unlock = new int[3];
		for(i=0; i<3; i++)
			enemy[counter].unlock[i] = int.Parse(enemyData[4+i]);
		string type = string.Empty;
		for(i=4; i<enemyData.Length; i++)
			if(enemyData[i] == "s" || enemyData[i] == "n")
				enemy[counter].wave = enemy[counter].wave+1;
		
		enemy[counter].enemyType = new string[enemy[counter].wave];
		int j = 0;
		// From token 7, type tokens gather comma-joined until a marker; "a","b","s","c","n" gives
		// "a,b," and "c,". Tokens after the last marker are not stored.
		for(i=7; i<enemyData.Length; i++) {
			if(enemyData[i] == "s" || enemyData[i] == "n") {
				enemy[counter].enemyType[j]=type;
				type = string.Empty;
				j++;
			}
			else
				type = type+enemyData[i] + ",";
		}
		counter ++;
	}
}
