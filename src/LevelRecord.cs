/*
 * Holds one level's result as a ScriptableObject; Make creates the instance and Init returns it
 * unchanged, so every field keeps its declared default.
 */
using UnityEngine;

public class LevelRecord : ScriptableObject {
	
	public int sessionID = 0;
	public float time = 0;
	public int enemiesSlain = 0;
	public int peakTreeSize = 0;
	public int producedJuice = 0;
	public float peakInfection = 0f;
	public float peakBiohazzard = 0f;
	public int peakEnemyCount = 0;
	
	public string userName = "Unknown";
	
	public static LevelRecord Make(){
		return ScriptableObject.CreateInstance<LevelRecord>().Init();
	}
	
	public LevelRecord Init(){
		return this;
	}
}
