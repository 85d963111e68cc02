/*
 * Holds the game's GUI skin, icons and references to its HUD and info box, and exposes them
 * through a static instance that is set on Start. Its static methods turn enemy and fruit types
 * into the names and one-line hints shown to the player. Any type that a switch does not list
 * yields an empty string.
 */
using UnityEngine;

/// <summary>
/// This is the class that controls all the gui drawing in the game
/// </summary>
[AddComponentMenu("Scripts/gui/GameGUI")]
public class GameGUI : MonoBehaviour
{
	/// <summary>
	/// Assigned only in Start, so it is still null for any code that reads it before this component
	/// has started.
	/// </summary>
	public static GameGUI ME;
	public GUISkin skin;
	public InfoBox infobox;
	public LevelHUD hud;

	public Texture2D[] fruitIcons = new Texture2D[9];
	public Texture2D localMessageArrow;
	public Texture2D iconLMB, iconRMB, iconMMB;
	public Texture2D iconTask;

	public bool renderEnabled = true;

	public Camera guicam;

	private void Start()
	{
		ME = this;
		// Objects are found by name: the camera on a scene object called GUICamera, and the HUD
		// and info box on children of this object. If an object is renamed or missing, Find
		// returns null and the chained call throws. Any camera set in the inspector is overwritten
		// here.
		guicam = GameObject.Find("GUICamera").camera;
		hud = transform.Find("LevelHUD").GetComponent<LevelHUD>();
		infobox = transform.Find("InfoBox").GetComponent<InfoBox>();
	}

	/// <summary>
	/// Player-facing names, which can differ from the enum identifiers; for example, Rhino is shown
	/// as Behemoth.
	/// </summary>
	public static string GetGameName(EnemyType enemyType)
	{
		string strName = string.Empty;

		switch (enemyType)
		{
			case EnemyType.Flea:
				strName = "Flea";
				break;
			case EnemyType.Mealworm:
				strName = "Mealworm";
				break;
			case EnemyType.Camoubug:
				strName = "Camoubug";
				break;
			case EnemyType.Maggot:
				strName = "Maggot";
				break;
			case EnemyType.Rhino:
				strName = "Behemoth";
				break;
			default:
				break;
		}

		return strName;
	}
	/// <summary>
	/// Most fruit names differ from their enum identifiers, for example Default is shown as Sleeper
	/// and Slower as Webber, so the enum's ToString output does not give the displayed name.
	/// </summary>
	public static string GetGameName(FruitType fruitType)
	{
		string strName = string.Empty;

		switch (fruitType)
		{
			case FruitType.Default:
				strName = "Sleeper";
				break;
			case FruitType.EnGenerator:
				strName = "Generator";
				break;
			case FruitType.NSynthetizer:
				strName = "Grower";
				break;
			case FruitType.Regrower:
				strName = "Pruner";
				break;
			case FruitType.Flower:
				strName = "Flower";
				break;
			case FruitType.Shooter:
				strName = "Shooter";
				break;
			case FruitType.Tentacle:
				strName = "Tendril";
				break;
			case FruitType.Bomb:
				strName = "Bomb";
				break;
			case FruitType.Slower:
				strName = "Webber";
				break;
			case FruitType.EnBattery:
				strName = "Battery";
				break;
			case FruitType.EnWaster:
				strName = "Choke";
				break;
			case FruitType.BugSpawner:
				strName = "Hive";
				break;
			default:
				break;
		}

		return strName;
	}


	/// <summary>
	/// Mealworm and Camoubug return the same hint, because both attack the Root in the same way.
	/// </summary>
	public static string GetHintText(EnemyType enemyType)
	{
		string strText = string.Empty;

		switch (enemyType)
		{
			case EnemyType.Flea:
				strText = "Harmless but numerous, they keep your defences occupied.";
				break;
			case EnemyType.Mealworm:
				strText = "Tries to wither the Tree by gnawing at the Root. Don't let them reach it.";
				break;
			case EnemyType.Camoubug:
				strText = "Tries to wither the Tree by gnawing at the Root. Don't let them reach it.";
				break;
			case EnemyType.Maggot:
				strText = "Slow but resilient, can infest Fruits and turn them into Toxin factories.";
				break;
			case EnemyType.Rhino:
				strText = "Extremely resilient, carries Fleas closer to the Root.";
				break;
			default:
				break;
		}

		return strText;
	}
	/// <summary>
	/// Describes each fruit's role in play; words in capitals such as JUICE and NECTAR name in-game
	/// resources.
	/// </summary>
	public static string GetHintText(FruitType fruitType)
	{
		string strText = string.Empty;

		switch (fruitType)
		{
			case FruitType.Default:
				strText = "Idle, but more resistant to infection.";
				break;
			case FruitType.EnGenerator:
				strText = "Generates JUICE to empower other Ftuits.";
				break;
			case FruitType.NSynthetizer:
				strText = "Encourages growth and heals infection.";
				break;
			case FruitType.Regrower:
				strText = "Makes the branch regress, getting rid of attackers and infections.";
				break;
			case FruitType.Flower:
				strText = "Produces NECTAR, becomes more effective further from the Root.";
				break;
			case FruitType.Shooter:
				strText = "Weak but fast attack, works well against large numbers of weak enemies.";
				break;
			case FruitType.Tentacle:
				strText = "Stronger, but also slower attack, efficient, but can't cope with massed attacks.";
				break;
			case FruitType.Bomb:
				strText = "Powerful area effect attack. Takes a while to charge.";
				break;
			case FruitType.Slower:
				strText = "Traps enemies in sticky webs, slowing them down.";
				break;
			case FruitType.EnBattery:
				strText = "Stores JUICE for later use.";
				break;
			case FruitType.EnWaster:
				strText = "Wastes JUICE and spreads infection.";
				break;
			case FruitType.BugSpawner:
				strText = "Steals JUICE and spawns enemies.";
				break;
			default:
				break;
		}
		return strText;
	}
}
