/*
 * Keeps one GameSession alive across scenes, counts launches, and picks the user preferences and
 * rule set for the run. Awake lets only the first instance initialise. Init then loads the session
 * counter and last file names from PlayerPrefs, and loads UserPrefs and the rule set from disk
 * unless they are assigned as assets. It falls back to hardcoded defaults and saves everything
 * back. On destruction the surviving instance saves again, and Shift with F4, Q or C quits or
 * toggles the kiosk and cheat flags.
 */
using UnityEngine;

[AddComponentMenu("Scripts/Session/GameSession")]
public class GameSession : MonoBehaviour {
	
	public static GameSession ME;
	private bool nonInitialized = false;
	
	public bool resetPlayerPrefs = false;

	public int sessionID = 0;
	public bool cheatsEnabled = false;
	
	public UserPrefs userprefs;
	public string lastRuleSetName;

	public string lastUserPrefsName = "UserPrefs";

	public GameRuleSet ruleset;

	private  static int ACTIVE_INSTANCE_ID = 0;	
	private static bool IS {
		get { return GameObject.Find("GameSession") != null; }
	}
	
	public int currentLevelIndex = 0;
	public StatLevel currentLevelStats {
		get {
			return ruleset.levelStats[currentLevelIndex];
		}
	}

	public bool quitAppEnabled = true;
	

	void Awake(){
		// Any later instance destroys its own GameObject and marks itself so OnDestroy skips
		// saving.
		if(ACTIVE_INSTANCE_ID != 0){
			Destroy(gameObject);
			nonInitialized = true;
		} else{
			ACTIVE_INSTANCE_ID = GetInstanceID();
			Init();
		}
	}
	
	void Update(){
		if ((Input.GetKey(KeyCode.LeftShift)) && (Input.GetKeyUp (KeyCode.F4)))
			QuitApp();
		
		// Goes through ME so the flag changes on the surviving session.
		if(Input.GetKey(KeyCode.LeftShift) && (Input.GetKeyUp(KeyCode.Q)) )
			ME.ToggleKioskMode();
		
		if(Input.GetKey(KeyCode.LeftShift) && (Input.GetKeyUp(KeyCode.C)) )
			ME.ToggleCheatMode();


	}
	
	void OnDestroy(){
		if(!nonInitialized){
			SavePrefs();
		}
	}

	public void RestartLevel(){

		// Tutorials are switched off before the scene reloads, so a restart does not show them
		// again.
		userprefs.SetAllTutorial(false);

		Application.LoadLevel(Application.loadedLevel);
	}
	
	public void QuitApp(){
		Application.Quit();
	}

	public void MainMenu(){
		Application.LoadLevel("MainMenu");
	}
	
	public void ToggleKioskMode(){
		quitAppEnabled = !quitAppEnabled;
	}
	public void ToggleCheatMode(){
		cheatsEnabled = !cheatsEnabled;
	}

	
	void SavePrefs(){
		if(ruleset){
			ruleset.Save();
		}
		
		if(userprefs){
			userprefs.Save();
		}

		// Records the current set name so the next launch loads the same file; for the built-in
		// set this is hardcoded.
		lastRuleSetName = ruleset.setName;

		// Keys come from Util.GetVarName on an anonymous object wrapping each field, and LoadPrefs
		// builds them the same way, so both sides must change together.
		PlayerPrefs.SetInt(Util.GetVarName(new { sessionID }),sessionID);
		PlayerPrefs.SetString(Util.GetVarName(new { lastRuleSetName }),lastRuleSetName);
		PlayerPrefs.SetString(Util.GetVarName(new { lastUserPrefsName }),lastUserPrefsName);
	}
	
	void LoadPrefs(){
		
		sessionID 		= PlayerPrefs.GetInt(Util.GetVarName(new { sessionID }));
		lastRuleSetName = PlayerPrefs.GetString(Util.GetVarName(new { lastRuleSetName }));
		lastUserPrefsName = PlayerPrefs.GetString(Util.GetVarName(new { lastUserPrefsName }));
		

	}

	public bool LoadRuleset(string setname){

		// Load Ruleset
		GameRuleSet loaded = GameRuleSet.Load(setname);
		
		if(loaded){
			this.ruleset = loaded;
			// Keeps setName equal to the requested name so the next Save writes back to the file
			// it came from.
			this.ruleset.setName = setname;
			this.lastRuleSetName = this.ruleset.setName;
			return true;
		} else {
			Debug.LogWarning("Ruleset not found, reverting to previous");
			return false;
		}
	}

	public bool LoadUserprefs(string filename){
		UserPrefs loaded = UserPrefs.Load(filename);
		if(loaded){
			this.userprefs = loaded;
			return true;
		} else {
			Debug.LogWarning(filename + " not found, reverting to previous");
			return false;
		}

	}
	
	void Init(){
		name = "GameSession";
		ME = this;
		DontDestroyOnLoad(gameObject);


		if(resetPlayerPrefs){
			// Clearing PlayerPrefs here makes the check below treat this launch as a first
			// session.
			PlayerPrefs.DeleteAll();
		}

		if( !System.IO.Directory.Exists(Persist.pathForDocumentsFolder()) ){
			System.IO.Directory.CreateDirectory(Persist.pathForDocumentsFolder());
		}

		// On first launch sessionID becomes 1 and lastRuleSetName is cleared; later launches load
		// the stored values and add one, so a stored sessionID of 4 becomes 5.
		if(!PlayerPrefs.HasKey( Util.GetVarName(new { sessionID }) )){
			Debug.Log("First Session Detected");
			sessionID = 1;
			lastRuleSetName = string.Empty;
		} else {
			LoadPrefs();
			sessionID++;
			Debug.Log("Session Number: " + sessionID);
			Debug.Log("Last Ruleset: "+lastRuleSetName);
		}

		// Setting UserPrefs from Store or from Disk
		if(userprefs == null){

			// Try to load UserPrefs from Disk
			if(LoadUserprefs(lastUserPrefsName)){
				Debug.Log("UserPrefs loaded from disk succesfuly");
			} else {
				Debug.Log("UserPrefs not found on disk, falling back to hardcoded");
				userprefs = UserPrefs.Make();
			}
		} else {
			Debug.Log("UserPrefs provided as Asset");
		}


		// Setting GameRuleset from Store or from Disk
		if(ruleset == null){

			// Try to load GameRuleSet from Disk
			if(LoadRuleset(lastRuleSetName)){
				Debug.Log("Ruleset loaded from disk succesfuly");
			} else {
				Debug.Log("Ruleset not found on disk, falling back to hardcoded");
				ruleset = GameRuleSet.Create();
			}
		} else {
			Debug.Log ("Ruleset provided as Asset");
		}

		// Saves at once so the incremented count and the chosen file names persist before any
		// scene change.
		SavePrefs();
	}
}
