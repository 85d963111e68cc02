/*
 * Serializable stat records that make up a balance rule set: per-fruit and per-enemy stats keyed
 * by type, and levels that hold gates, each gate holding waves of enemy weights. The parameterless
 * constructors let XML deserialization build empty records, while the others fill in defaults. A
 * new StatLevel builds its gates, and each gate builds its waves, so one call yields the whole
 * nested tree.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class StatFruit {
	public FruitType key;
	public int maxenergy;
	public int actioncost;
	public float sap;
	public float actioncooldown;
	public float actionrange;
	public float resistance;
	public bool  nonPlayerControlled;
	

	public StatFruit(){}

	/// <summary>
	/// Parameter order differs from field order, since actioncooldown comes before sap, so
	/// positional calls must follow this signature.
	/// </summary>
	public StatFruit(FruitType key, int maxenergy = 3, int actioncost = 1, float actioncooldown = 1, float sap = 1,
	                 float actionrange = 0, float resistance = 1, bool nonPlayerControlled = false){

		this.key = key;
		this.maxenergy = maxenergy;
		this.actioncost = actioncost;
		this.actioncooldown = actioncooldown;
		this.sap = sap;
		this.actionrange = actionrange;
		this.resistance = resistance;
		this.nonPlayerControlled = nonPlayerControlled;

	}

}


[System.Serializable]
public class StatEnemy {
	public EnemyType key;
	public float spawncost;
	public float spawncooldown;
	public float resist;
	public float infect;
	public float movetime;
	public float movetimedeviation;
	public int  poison;

	public StatEnemy(){}

	/// <summary>
	/// Positional arguments run spawncost, spawncooldown, resist, poison, infect, movetime,
	/// movetimedeviation, which is not the field order.
	/// </summary>
	public StatEnemy(EnemyType key,
	                 float spawncost = 1,
	                 float spawncooldown = 1,
	                 float resist = 1,
	                 int poison = 1,
	                 float infect = 1,
	                 float movetime = 1,
	                 float movetimedeviation = 0.1f){

		this.key = key;
		this.spawncost = spawncost;
		this.spawncooldown = spawncooldown;
		this.resist = resist;
		this.poison = poison;
		this.infect = infect;
		this.movetime = movetime;
		this.movetimedeviation = movetimedeviation;
	}



}

[System.Serializable]
public class StatLevel {

	public int 			initalEnergy;
	public PatternType 	initalPattern;

	public string levelName					= "Unnamed Level";
	public string description				= "Level Description";
	public int 		maxTreeSize 			= 400;
	public int 		initalNutrients 		= 70;
	public float	enStepCost				= 0.1f;
	public int		enProdBase				= 10;
	public int 		enProdBonus				= 10;
	public int 		enBonusFalloff			= 10;
	public float 	enCooldownMultiplier	= 2f;
	public float	spawnCredPerNode		= 1.5f;
	public int		VPGoal					= 3000;
	public float	VPDecayTime				= 0.4f;
	public float	VPSpawnScale			= 3f;

	public List<StatGate> gates				= new List<StatGate>();
	public List<FruitType> playerFruits		= new List<FruitType>();

	public StatLevel(){}
	public StatLevel(int gatenum){

		// Adds FruitType values from 0 up to the count of non-hostile types, so the player's
		// fruits are the lowest enum values; with 10 types and 3 hostile, values 0 to 6 would be
		// added.
		for(int i = 0; i < ProtoFruit.NUMBER_OF_TYPES - ProtoFruit.NUMBER_OF_HOSTILE_FRUITS; i++){
			playerFruits.Add((FruitType)i);
		}

		for(int i = 0; i < gatenum; i++){
			// Every gate gets seven waves with an 80-second hiatus, and GameRuleSet.Init indexes
			// waves 0 to 6 on that basis.
			gates.Add(new StatGate(7));
		}
	}
}

[System.Serializable]
public class StatGate {

	public bool enabled					= true;
	public float firstOpening			= 120f;

	public List<StatWave> waves			= new List<StatWave>();

	public StatGate(){}
	public StatGate(int wavenum){
		for(int i=0; i < wavenum; i++){
			waves.Add(new StatWave(80f));
		}
	}
}

[System.Serializable]
public class StatWave {

	public float creditratio;
	public float spawnratio;
	public float hiatus;

	public float[] weights;


	public StatWave(){}
	public StatWave(float hiatus, float creditratio = 1, float spawnratio = 1){
		this.creditratio = creditratio;
		this.spawnratio = spawnratio;
		this.hiatus = hiatus;

		// Sized from the number of EnemyType values and filled with 1, so every type starts with
		// equal weight; arrays assigned over it later carry whatever length the caller gives.
		weights = new float[System.Enum.GetValues(typeof(EnemyType)).Length];

		for(int i = 0; i < weights.Length; i++){
			weights[i] = 1;
		}
	}

}
