/*
 * Draws a full-screen IMGUI editor, shown only while switched on, for the rule set held by the
 * game session: enemy stats, fruit stats, and per-level settings, gates and spawn waves. Toggle
 * must run before the first visible frame, because Boot builds the label arrays that the selection
 * grids index into. Every field is bound by ref directly to the live rule objects, so edits take
 * effect at once. The load, revert and save buttons pass names to the session, and the name typed
 * in the text box decides which set is loaded or saved.
 */
using UnityEngine;
using System;
using System.Text.RegularExpressions;

[AddComponentMenu("Scripts/gui/RuleEditor")]
public class RuleEditor : MonoBehaviour
{

	public static RuleEditor ME;

	public bool isOn = false;

	public GUISkin skin;

	/// <summary>
	/// Counts of enemy types, fruit types, levels and growth patterns, recomputed in Boot; there
	/// the 10 for levels is replaced by the actual level count.
	/// </summary>
	private int leE = 0, leF = 0, leL = 10, leP = 0;
	/// <summary>
	/// Each sel integer is the current index of one selection grid, and each selstr array holds
	/// that grid's labels; Boot fills every label array except selstrgate, which is rebuilt each
	/// frame.
	/// </summary>
	private int selmode;
	private int sellevelmode;
	private int selgate;
	private string[] selstrgate;
	private string[] selstrenemy;
	private int selenemy;
	private string[] selstrfruit;
	private int selfruit;
	private string[] selstrlevel;
	private int sellevel;
	private string[] selstrpattern;
	private int selpattern;
	
	private string[] selstrmode = new string[]{"Enemies", "Fruits", "Levels"};
	private string[] selstrlevelmode = new string[] { "General", "Gates", "Other" };

	/// <summary>
	/// Name used as the file to load from and save to; it is reset to the session's last name
	/// whenever the editor opens.
	/// </summary>
	private string editRulesetName = string.Empty;

	/// <summary>
	/// Reads the session's current rule set on every access, so after a load the editor works on
	/// whichever set the session now holds.
	/// </summary>
	private GameRuleSet rules
	{
		get { return GameSession.ME.ruleset; }
	}


	void Start()
	{
		ME = this;
	}

	void OnGUI()
	{
		GUI.depth = 1;//to the background
		if (isOn)
		{
			if (skin)
				GUI.skin = skin;

			//push it away so no collisions with gameplay gui
			GUILayout.BeginHorizontal();
			GUILayout.Space(40);

			GUILayout.BeginVertical();
			// Absolute box drawn beneath the layout groups; the surrounding Space calls keep the
			// layout content inside its border.
			GUI.Box(new Rect(10, 10, Screen.width - 20, Screen.height - 20), "Rules Editor");

			GUILayout.Space(40);

			GUILayout.BeginHorizontal();
			GUILayout.Space(20);
			GUILayout.Box("change to save/load from different file >>\n RULESET NAME:");
			editRulesetName = GUILayout.TextField(editRulesetName);
			GUILayout.EndHorizontal();

			// Only the block for the chosen mode is drawn; the other blocks keep their own
			// selections while hidden.
			selmode = GUILayout.SelectionGrid(selmode, selstrmode, selstrmode.Length);

			if (selmode == 0)//ENEMIES
			{
				GUILayout.BeginVertical();
				GUILayout.Box("ENEMY RULES");

				// Grid index i maps to enum value i, because Boot builds label i from
				// (EnemyType)i; the casts below therefore pick the stat of the enemy selected.
				selenemy = GUILayout.SelectionGrid(selenemy, selstrenemy, 2);

				GUILayout.Box(selstrenemy[selenemy]);

				// A field can be passed by ref here only because GetEnemyStat returns a class
				// instance, so the helper writes straight into the rule set's own stat object.
				AddEditField(ref rules.GetEnemyStat((EnemyType)selenemy).spawncost, 
					"Spawn Cost",
					"Cost of spawning this enemy");
				AddEditField(ref rules.GetEnemyStat((EnemyType)selenemy).spawncooldown,
					"Spawn CoolDown",
					"Time between this and next enemy spawn.");
				AddEditField(ref rules.GetEnemyStat((EnemyType)selenemy).movetime,
					"MoveTime",
					"Time it takes to traverse one node in the tree, the lower the faster");
				AddEditField(ref rules.GetEnemyStat((EnemyType)selenemy).resist,
					"Resistance",
					"Damage Resistance, higher the better");
				AddEditField(ref rules.GetEnemyStat((EnemyType)selenemy).poison, 
					"Poison",
					"Amount of Poison injected upon reaching the Root");
				AddEditField(ref rules.GetEnemyStat((EnemyType)selenemy).infect, 
					"Infest", "Power of attack on Fruits, ignored if zero or less");

				GUILayout.EndVertical();
			}


			if (selmode == 1)//FRUITS
			{
				GUILayout.BeginVertical();
				GUILayout.Box("FRUIT RULES");

				selfruit = GUILayout.SelectionGrid(selfruit, selstrfruit, 3);

				GUILayout.Box(selstrfruit[selfruit]);

				AddEditField(ref rules.GetFruitStat((FruitType)selfruit).maxenergy, "MaxEnergy", 
					"maximum energy the fruit can store, excess is released back into the Tree");
				AddEditField(ref rules.GetFruitStat((FruitType)selfruit).sap, "Sap / sec",
					"Max amount of Energy the fruit can receive per second from passing packages");
				AddEditField(ref rules.GetFruitStat((FruitType)selfruit).actioncost, "ActionCost",
					"Energy Cost of Fruit action");
				AddEditField(ref rules.GetFruitStat((FruitType)selfruit).actioncooldown, "ActionCooldown",
					"Time in seconds the Fruit has to wait before acting again");
				AddEditField(ref rules.GetFruitStat((FruitType)selfruit).actionrange, "ActionRange",
					"Activation range, applies only to ranged fruit types");
				AddEditField(ref rules.GetFruitStat((FruitType)selfruit).resistance, "Resistance",
					"Resistance against Fruit infesting Enemies, the higher the better");

				GUILayout.EndVertical();
			}

			if (selmode == 2)//LEVELS
			{
				GUILayout.BeginVertical();
				GUILayout.Box("LEVEL RULES");
				
				sellevel = GUILayout.SelectionGrid(sellevel, selstrlevel, 10);
				GUILayout.Box("Level " + selstrlevel[sellevel]);

				sellevelmode = GUILayout.SelectionGrid(sellevelmode, selstrlevelmode, selstrlevelmode.Length);

				if (sellevelmode == 0)
				{
					// Level fields pass wider limits: twenty characters for the name, and four
					// digits (up to 9999) for the numbers.
					AddEditField(ref rules.levelStats[sellevel].levelName,
						"LevelName", "level name for convenience", 20);
					AddEditField(ref rules.levelStats[sellevel].maxTreeSize,
						"MaxTreeSize", "maximum tree nodes on this level, affects performance greatly", 4);
					AddEditField(ref rules.levelStats[sellevel].initalNutrients,
						"initalNutrients", "inital size of the tree, game gives free nutrients if player has less than 3 Fruits", 4);
					AddEditField(ref rules.levelStats[sellevel].initalEnergy,
						"initalEnergy", "inital energy pool", 4);
					AddEditField(ref rules.levelStats[sellevel].VPGoal,
						"VP Goal", "The amount of Victory Points the player has to amass to win the level", 4);
					AddEditField(ref rules.levelStats[sellevel].VPDecayTime, 
						"VP Decay Time", "The time it takes for a Victory Point to decay", 4);
					AddEditField(ref rules.levelStats[sellevel].spawnCredPerNode,
						"spawncredit per node", "The amount of credits given to spawngates per each node of the tree (treesize)", 4);
					AddEditField(ref rules.levelStats[sellevel].VPSpawnScale,
						"VP Spawn Scale", "The amount by which the number of enemies scales up as the player gets closer to victory", 4);
				}

				if (sellevelmode == 1)
				{
					// Gate labels are rebuilt every frame from the selected level's gate count,
					// because levels can have different numbers of gates.
					selstrgate = new string[rules.levelStats[sellevel].gates.Count];
					for (int i = 0; i < selstrgate.Length; ++i)
					{
						selstrgate[i] = "GATE " + i.ToString();
					}
					// For example, with GATE 4 chosen and a level that has three gates, the index
					// drops to 2.
					selgate = Mathf.Min(selgate, selstrgate.Length - 1);//so the selection is not overshot if one level has more gates than the rest

					selgate = GUILayout.SelectionGrid(selgate, selstrgate,3);

					GUILayout.Box(selstrgate[selgate]);

					StatGate sg = rules.levelStats[sellevel].gates[selgate];

					sg.enabled = GUILayout.Toggle(sg.enabled, "Gate Enabled");//chkbox
					AddEditField(ref sg.firstOpening, "firstOpening", "The gate is closed for this time from the start of the level");
					GUILayout.Box("Waves");

					// Always shows five waves per gate, so each gate's waves array must hold at
					// least five entries.
					for (int i = 0; i < 5; ++i)
					{
						GUILayout.Space(5);
						GUILayout.BeginHorizontal();

						GUILayout.Box("WAVE " + i.ToString());
						AddEditField(ref sg.waves[i].hiatus, "WaitAfter", "The time the gate spends closed after releasing it's contents");
						AddEditField(ref sg.waves[i].creditratio, "CreditRatio", 
							"Amount by which the number of enemies spawned is multiplied");

						AddEditField(ref sg.waves[i].spawnratio, "SpawnRatio",
							"Amount by which the speed of spawning is multiplied");

						GUILayout.Box(new GUIContent(
							"CHANCES >", 
							"The likeliness of spawning one enemy over the other (ie. weighted random)")); 

						// Each weight slot is tied to an enemy only by these labels, in slot order
						// 0 to 4, and need not follow the order of the EnemyType values.
						AddEditField(ref sg.waves[i].weights[0], "Maggot", "spawn weight (chance)");
						AddEditField(ref sg.waves[i].weights[1], "Mealworm", "spawn weight (chance)");
						AddEditField(ref sg.waves[i].weights[2], "Flea", "spawn weight (chance)");
						AddEditField(ref sg.waves[i].weights[3], "Camoubug", "spawn weight (chance)");
						AddEditField(ref sg.waves[i].weights[4], "Rhino", "spawn weight (chance)");
						GUILayout.EndHorizontal();
					}
				}

				if (sellevelmode == 2)
				{
					GUILayout.Label("GROWTH PATTERN");
					
					// Read from the level every frame and written back as a PatternType, so the
					// grid always shows the stored pattern of the selected level, even right after
					// switching levels.
					selpattern = (int)rules.levelStats[sellevel].initalPattern;
					selpattern = GUILayout.SelectionGrid(selpattern,
						selstrpattern,
						2);
					rules.levelStats[sellevel].initalPattern = (PatternType)selpattern;


					GUILayout.Label("ENERGY PRODUCTION RULES");

					AddEditField(ref rules.levelStats[sellevel].enProdBase, "Energy production base",
						"The amount of energy an EnGenerator produces in one Action by default");
					AddEditField(ref rules.levelStats[sellevel].enProdBonus, "Energy production bonus",
						"Maximum bonus production awarded for a low number of EnGenerators");
					AddEditField(ref rules.levelStats[sellevel].enBonusFalloff, "Bonus Falloff",
						"The number of EnGenerators required to totally negate the bonus");
					AddEditField(ref rules.levelStats[sellevel].enStepCost, "Energy step cost",
						"The amount of energy lost per node traversed by the energy package");
					AddEditField(ref rules.levelStats[sellevel].enCooldownMultiplier, "Cooldown Multiplier",
						"As an EnGenerator is filled with energy, it's cooldown is increased by this multiplier, thus lowering production");
				}
				GUILayout.EndVertical();
				GUILayout.Space(20);
			}//end LEVEL rules

			GUILayout.EndVertical();
			GUILayout.Space(40);

			GUILayout.BeginVertical();

			GUILayout.Space(40);

			//HANDLE SAVE / LOAD
			if (GUILayout.Button("Load Ruleset\nfrom disk > " + editRulesetName))
			{
				// Loads the set named in the text box, then shows the name of the set the session
				// actually holds.
				LoadSet(editRulesetName);
			}

			GUILayout.Space(20);

			if (GUILayout.Button("Revert to " + 
							GameSession.ME.lastRuleSetName))
			{
				// Reloads the set named by the session's lastRuleSetName, which SaveSet updates to
				// each name it saves under.
				LoadSet(GameSession.ME.lastRuleSetName);
			}

			GUILayout.Space(20);

			if (GUILayout.Button("Save As " + editRulesetName))
			{
				SaveSet();
			}

			GUILayout.Space(20);
			if (GUILayout.Button("Exit Editor")) Toggle();
			GUILayout.Space(40);

			// Shows the tooltip of the control under the mouse, which the AddEditField labels
			// supply through GUIContent, drawn with the skin's ToolTip style.
			GUILayout.Label(GUI.tooltip, "ToolTip");
			GUILayout.EndVertical();

			GUILayout.EndHorizontal();
		}
	}

	/// <summary>
	/// Opening the editor resets the name field and rebuilds the labels through Boot; the method
	/// returns the new on or off state.
	/// </summary>
	public bool Toggle()
	{
		editRulesetName = GameSession.ME.lastRuleSetName;
		isOn = !isOn;
		if (isOn) 
			Boot();
		return isOn;
	}

	/// <summary>
	/// Labels come from the enums' ToString output in numeric order 0 to Length-1, so each enum's
	/// values must run from zero without gaps for labels and casts to line up.
	/// </summary>
	private void Boot()
	{
		//init level editor

		leE = Enum.GetValues(typeof(EnemyType)).Length;
		leF = Enum.GetValues(typeof(FruitType)).Length;
		leL = rules.levelStats.Count;
		leP = Enum.GetValues(typeof(PatternType)).Length;

		selstrenemy = new string[leE];
		for (int i = 0; i < leE; ++i)
		{
			selstrenemy[i] = ((EnemyType)i).ToString();
		}

		selstrfruit = new string[leF];
		for (int i = 0; i < leF; ++i)
		{
			selstrfruit[i] = ((FruitType)i).ToString();
		}

		selstrlevel = new string[leL];
		for (int i = 0; i < leL; ++i)
		{
			selstrlevel[i] = i.ToString();
		}

		selstrpattern = new string[leP];
		for (int i = 0; i < leP; ++i)
		{
			selstrpattern[i] = ((PatternType)i).ToString();
		}

		editRulesetName = GameSession.ME.lastRuleSetName;
	}

	/// <summary>
	/// All overloads follow the same pattern each frame: show the current value as text, filter
	/// what was typed, and write the result back through ref. The default limit of three characters
	/// caps what can be typed, for example 999 for whole numbers; a longer stored value, such as
	/// 0.25, widens its field to fit, so showing it never cuts it.
	/// </summary>
	private void AddEditField(ref string editvalue, 
	                   string label = "label", string tooltip = "tooltip", 
	                   int maxchars = 3, int spaceafter = 5)
	{
		GUILayout.BeginHorizontal();
		string editstring = editvalue.ToString();

		GUILayout.Label(new GUIContent(label, tooltip));
		editstring = GUILayout.TextField(editstring, Mathf.Max(maxchars, editstring.Length));
		// Drops every character outside the regex class instead of rejecting the whole edit.
		editstring = Regex.Replace(editstring, "[^a-zA-Z0-9 _-]", "");

		editvalue = editstring;

		GUILayout.EndHorizontal();
		GUILayout.Space(spaceafter);
	}

	private void AddEditField(ref int editvalue,
	                          string label = "label", string tooltip = "tooltip",
	                          int maxchars = 3, int spaceafter = 5)
	{
		GUILayout.BeginHorizontal();
		string editstring = editvalue.ToString();

		GUILayout.Label(new GUIContent(label, tooltip));
		editstring = GUILayout.TextField(editstring, Mathf.Max(maxchars, editstring.Length));
		// Non-digits are removed, so a minus sign cannot be entered and values stay at zero or
		// above; for example, 12a becomes 12, and an emptied field gives 0.
		editstring = Regex.Replace(editstring, "[^0-9]", "");
		int.TryParse(editstring, out editvalue);

		GUILayout.EndHorizontal();
		GUILayout.Space(spaceafter);
	}


	private void AddEditField(ref float editvalue,
	                          string label = "label", string tooltip = "tooltip",
	                          int maxchars = 3, int spaceafter = 5)
	{
		GUILayout.BeginHorizontal();
		string editstring = editvalue.ToString();

		GUILayout.Label(new GUIContent(label, tooltip));
		editstring = GUILayout.TextField(editstring, Mathf.Max(maxchars, editstring.Length));
		// Each disallowed character becomes 0 instead of being dropped; for example, 1x5 becomes
		// 105.
		editstring = Regex.Replace(editstring, "[^0-9.,]", "0");
		// Parsing follows the current culture, which decides whether a dot or a comma is the
		// decimal separator; text that is no number, such as an emptied field or a lone separator,
		// gives 0.
		float.TryParse(editstring, out editvalue);

		GUILayout.EndHorizontal();
		GUILayout.Space(spaceafter);
	}


	private void LoadSet(string setname)
	{
		GameSession.ME.LoadRuleset(setname);
		// The loaded set may hold fewer levels, so the labels and the level index follow it.
		Boot();
		sellevel = Mathf.Min(sellevel, leL - 1);
		editRulesetName = GameSession.ME.ruleset.setName;
	}

	private void SaveSet()
	{
		// The name is stored on the set and recorded as the session's last name before saving, so
		// Revert then reloads exactly this save.
		GameSession.ME.ruleset.setName = editRulesetName;
		GameSession.ME.lastRuleSetName = editRulesetName;
		rules.Save();
	}
}
