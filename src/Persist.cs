/*
 * Saves objects as XML files in the game's Documents folder (the one screenshots go to) and reads
 * them back. A file that is missing or does not read as the asked type gives null.
 */
using System.IO;
using System.Xml.Serialization;
using UnityEngine;

public static class Persist {

	public static string pathForDocumentsFolder() {
		return ScreenShot.GetDocumentFolder();
	}

	public static string pathForDocumentsFile(string filename) {
		return Path.Combine(pathForDocumentsFolder(), filename);
	}

	public static void serializeObjectToFile(object obj, string filename) {
		Directory.CreateDirectory(pathForDocumentsFolder());
		XmlSerializer serializer = new XmlSerializer(obj.GetType());
		using (StreamWriter writer = new StreamWriter(pathForDocumentsFile(filename))) {
			serializer.Serialize(writer, obj);
		}
	}

	public static object deserializeObjectFromFile(string filename, System.Type type) {
		string path = pathForDocumentsFile(filename);
		if (!File.Exists(path))
			return null;
		try {
			XmlSerializer serializer = new XmlSerializer(type);
			using (StreamReader reader = new StreamReader(path)) {
				return serializer.Deserialize(reader);
			}
		} catch (System.InvalidOperationException e) {
			// The serializer wraps every XML or type mismatch in this exception.
			Debug.LogWarning(filename + " does not read as " + type.Name + ": " + (e.InnerException ?? e).Message);
			return null;
		}
	}
}
