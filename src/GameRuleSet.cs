/*
 * Holds a named balance rule set as a ScriptableObject and moves it to and from XML files named
 * after the set. Create builds an instance and fills it through Init with hardcoded enemy, fruit
 * and level stats, and Init writes the result to disk at once. Load reads a set back by name, or
 * returns null when its file is missing. GetEnemyStat and GetFruitStat look entries up by key in
 * the lists that Init or the XML filled.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameRuleSet : ScriptableObject {
	

	public string setName = "New";

	public List<StatFruit> fruitStats = new List<StatFruit>();
	public List<StatEnemy> enemyStats = new List<StatEnemy>();
	public List<StatLevel> levelStats = new List<StatLevel>();

	public static GameRuleSet Create(){
		return ScriptableObject.CreateInstance<GameRuleSet>().Init();
	}
	
	void OnDestroy(){
	}
	
	public GameRuleSet Init(){
		
		Debug.Log("Hardcoded ruleset created");
		setName = "hardcoded";
		
		// For Maggot this gives spawncost 25, spawncooldown 6, resist 2, poison 2, infect 1,
		// movetime 8 and deviation 0.1.
		enemyStats.Add(new StatEnemy(EnemyType.Maggot, 	25f, 6f , 2f, 2, 1f, 8.0f, 0.1f));
		enemyStats.Add(new StatEnemy(EnemyType.Mealworm,10f, 3f , 1f, 3, 0f, 2.5f, 0.2f));
		enemyStats.Add(new StatEnemy(EnemyType.Flea, 	4f, 1f , 0.2f, 0, 0f, 6.0f, 0.5f));
		enemyStats.Add(new StatEnemy(EnemyType.Camoubug,10f, 3f, 1.5f, 4, 0f, 5.0f,0.2f));
		enemyStats.Add(new StatEnemy(EnemyType.Rhino, 	60f,12f ,60f, 20, 0f, 12.0f, 0.2f));
		
		// Arguments are maxenergy, actioncost, actioncooldown, sap, actionrange, resistance and
		// the optional nonPlayerControlled flag, which defaults to false.
		fruitStats.Add(new StatFruit(FruitType.Default, 		3 , 	1 , 	3f,  1f,		0f,		3f));
		fruitStats.Add(new StatFruit(FruitType.EnGenerator,		100, 	0 , 	3f,  0.75f,		0f,		1f));
		fruitStats.Add(new StatFruit(FruitType.EnBattery,		100, 	1 , 	60f, 0f,		0f, 	1f, true));
		fruitStats.Add(new StatFruit(FruitType.NSynthetizer,	50, 	50 , 	1f,  10f, 		0f,		1f));
		fruitStats.Add(new StatFruit(FruitType.Regrower, 		100, 	100 , 	10f,  10f,		0f,		1f));
		fruitStats.Add(new StatFruit(FruitType.Flower,			120, 	60 , 	15f, 25f,		0f,		1f));
		fruitStats.Add(new StatFruit(FruitType.Shooter,			90, 	3,		0.5f,6f,			4f,		1f ));
		fruitStats.Add(new StatFruit(FruitType.Tentacle,		90, 	9,		3f,18f, 		6f,		1f ));
		fruitStats.Add(new StatFruit(FruitType.Bomb, 			90,		90,		5f,10f, 		1f,		2f ));
		fruitStats.Add(new StatFruit(FruitType.Slower, 			60,		12,		5f,12f,			8f,		1f ));
		fruitStats.Add(new StatFruit(FruitType.EnWaster, 		180,	60,		15f, 30f,		0f,		1f, true));
		fruitStats.Add(new StatFruit(FruitType.BugSpawner, 		90,		30,	    6f,  10f,         0f,    	1f, true));
		fruitStats.Add(new StatFruit(FruitType.Victor,			1,		1,		10f, 1f,		0f,		1f, true));

		StatLevel temp;
		// 3 levels now, 3 gates in each
		for(int l = 0; l < 3; l++){
			// StatLevel(3) gives three gates of seven waves each, and the wave indexes 0 to 6
			// below rely on that.
			temp = new StatLevel(3);
			temp.levelName = "Level " + l;
			
			for(int g = 0; g < temp.gates.Count; g++){

				// Gates open in turn: gate 0 at 90, gate 1 at 150, gate 2 at 210.
				temp.gates[g].firstOpening = 90 + g * 60;
				// Each array replaces the all-ones default from StatWave and has five entries, one
				// per enemy type registered above.
				temp.gates[g].waves[0].weights = new float[]{0,0,1,0,0};
				temp.gates[g].waves[1].weights = new float[]{0,2,0,1,0};
				temp.gates[g].waves[2].weights = new float[]{1,4,12,4,0};
				temp.gates[g].waves[3].weights = new float[]{0,1,0,2,0.01f};
				temp.gates[g].waves[4].weights = new float[]{1,0,3,0,0.01f};
				temp.gates[g].waves[5].weights = new float[]{1,1,1,1,0.01f};
				temp.gates[g].waves[6].weights = new float[]{1,8,4,16,0.05f};
			}
			levelStats.Add(temp);
		}


		temp = levelStats[0];
		temp.levelName = "Cakewalk";
		temp.description = "Less enemies, lets you get comfortable with the concepts of the game.";
		temp.spawnCredPerNode = 1f;
		temp.VPGoal = 2000;

		temp = levelStats[1];
		temp.levelName = "Balanced";
		temp.description = "Provides a fair challange. If you know what you are doing.";
		temp.spawnCredPerNode = 2f;
		temp.VPGoal = 3000;

		temp = levelStats[2];
		temp.levelName = "Painful";
		temp.description = "For those who like to suffer.";
		temp.spawnCredPerNode = 3f;
		temp.VPGoal = 4000;


		// Writes GameRuleSet_hardcoded.xml, because setName was set to hardcoded above.
		Save();
		
		return this;
	}
	
	public void Save(){
		Debug.Log("Saving ruleset to disk");
		Persist.serializeObjectToFile(this, "GameRuleSet_"+ setName + ".xml");
	}
	
	public static GameRuleSet Load(string setname)
	{
		Debug.Log("Loading ruleset from disk: "+setname);
		string filename = "GameRuleSet_"+ setname + ".xml";
		bool exists = System.IO.File.Exists(Persist.pathForDocumentsFile(filename));
		
		if(exists){
			// Reads the same file name that the existence check used; a file that does not cast to
			// GameRuleSet also yields null.
			return Persist.deserializeObjectFromFile("GameRuleSet_"+ setname + ".xml",typeof(GameRuleSet)) as GameRuleSet;
		} else {
			Debug.LogWarning(filename + " not found, returning null");
			return null;
		}
		
	}

	public StatEnemy GetEnemyStat(EnemyType key){
		// List.Find returns the first match, or null when no entry has the key.
		return enemyStats.Find (delegate(StatEnemy item) {
			return item.key == key;
		});
	}
	public StatFruit GetFruitStat(FruitType key){
		return fruitStats.Find (delegate(StatFruit item) {
			return item.key == key;
		});
	}
	
}
