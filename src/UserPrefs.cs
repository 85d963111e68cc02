/*
 * Stores per-user settings as a ScriptableObject saved to and loaded from XML; Make creates an
 * instance with all tutorials switched on.
 */
using UnityEngine;

public class UserPrefs : ScriptableObject {
	
	public PatternType treeshape;

	public string userName = "Default";
	public float goalMultiplier = 1f;

	/// <summary>
	/// Holds seven tutorial flags, and SetAllTutorial walks the whole array, so it follows any
	/// change in size.
	/// </summary>
	public bool[] tutorials = new bool[7];
	

	public float volumeMusic = 1f;
	public float volumeMaster = 1f;

	public static UserPrefs Make(){
		return ScriptableObject.CreateInstance<UserPrefs>().Init();
	}
	
	public static void Destroy(UserPrefs userpref){
	
	}
	
	UserPrefs Init(){
		SetAllTutorial(true);
		return this;
	}

	public void SetAllTutorial(bool state){
		for(int i = 0; i < tutorials.Length; i++){
			tutorials[i] = state;
		}
	}
	

	
	
	
	
	public void Save(){
		Debug.Log("Saving userprefs to disk");
		// Always writes UserPrefs.xml, which Load finds under the name UserPrefs because it
		// appends the extension itself.
		Persist.serializeObjectToFile(this, "UserPrefs.xml");
	}

	public static UserPrefs Load(string filename)
	{
		Debug.Log("Loading userprefs from disk: "+filename);
		filename += ".xml";
		bool exists = System.IO.File.Exists(Persist.pathForDocumentsFile(filename));
		
		if(exists){
			return Persist.deserializeObjectFromFile ( filename, typeof(UserPrefs) ) as UserPrefs;
		} else {
			Debug.LogWarning(filename + " not found, returning null");
			return null;
		}
	}
}
