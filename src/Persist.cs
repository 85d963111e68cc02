/*
 * Saves objects as XML files in the game's Documents folder (the one screenshots go to) and reads
 * them back.
 */
using System.IO;
using System.Xml.Serialization;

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
		XmlSerializer serializer = new XmlSerializer(type);
		using (StreamReader reader = new StreamReader(pathForDocumentsFile(filename))) {
			return serializer.Deserialize(reader);
		}
	}
}
