/*
 * Reads text from the app bundle or the user folder and parses it into an XmlDocument or a
 * serialized object; the user's files are written and deleted through the same path helper. A
 * missing file reads as an empty string, which the document loaders turn into null. Serializers
 * are built once per type and root name and then reused.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

using UnityEngine;

// Reads the shipped data files (app bundle = Application.streamingAssetsPath) and reads and writes
// the user's files (Application.persistentDataPath); paths are relative, e.g. "LevelData/Level1.xml".
public static class XML
{
	/// <summary>
	/// The key is the type's full name, "/" and the root name, e.g. "UserInfo/UserInfo".
	/// </summary>
	static Dictionary<string, XmlSerializer> serializers = new Dictionary<string, XmlSerializer>();

	// an unset inspector file name (null) names no file, like ""
	static string AppBundlePath(string path)
	{
		return Path.Combine(Application.streamingAssetsPath, path ?? string.Empty);
	}

	static string UserPath(string path)
	{
		return Path.Combine(Application.persistentDataPath, path);
	}

	static string LoadText(string fullPath)
	{
		// An existing file with no content also gives "", so callers cannot tell it apart from an
		// absent one.
		return File.Exists(fullPath) ? File.ReadAllText(fullPath) : string.Empty;
	}

	public static string LoadAppBundleXML(string path)
	{
		return LoadText(AppBundlePath(path));
	}

	public static string LoadUserXML(string path)
	{
		return LoadText(UserPath(path));
	}

	public static XmlDocument LoadAppBundleXmlDocument(string path)
	{
		string text = LoadAppBundleXML(path);
		if (text == string.Empty)
			return null;
		XmlDocument document = new XmlDocument();
		document.LoadXml(text);
		return document;
	}

	public static XmlElement LoadAppBundleXmlElement(string path)
	{
		XmlDocument document = LoadAppBundleXmlDocument(path);
		return document != null ? document.DocumentElement : null;
	}

	public static void CreateUserXML(string path, string text)
	{
		string fullPath = UserPath(path);
		// Creates the user subfolder, e.g. LevelData, first, because WriteAllText does not create
		// folders.
		Directory.CreateDirectory(Path.GetDirectoryName(fullPath));
		File.WriteAllText(fullPath, text);
	}

	public static void DeleteUserXML(string path)
	{
		string fullPath = UserPath(path);
		if (File.Exists(fullPath))
			File.Delete(fullPath);
	}

	static XmlSerializer GetSerializer(Type type, string rootName)
	{
		string key = type.FullName + "/" + rootName;
		XmlSerializer serializer;
		if (!serializers.TryGetValue(key, out serializer))
		{
			serializer = new XmlSerializer(type, new XmlRootAttribute(rootName));
			serializers[key] = serializer;
		}
		return serializer;
	}

	public static string SerializeObject(object obj, string rootName)
	{
		using (MemoryStream stream = new MemoryStream())
		{
			// UTF8Encoding(false) writes no byte order mark, so the decoded string begins with the
			// XML declaration and not with an invisible mark character.
			XmlWriterSettings settings = new XmlWriterSettings { Indent = true, Encoding = new UTF8Encoding(false) };
			using (XmlWriter writer = XmlWriter.Create(stream, settings))
			{
				GetSerializer(obj.GetType(), rootName).Serialize(writer, obj);
			}
			return Encoding.UTF8.GetString(stream.ToArray());
		}
	}

	// typeName names the class and the root element alike ("UserInfo", "LevelData", ...);
	// a document that can't be read gives null, as the callers check
	public static object DeserializeObject(string text, string typeName)
	{
		// Looks the name up in this script assembly only, so a bare name finds only types in the
		// global namespace.
		Type type = typeof(XML).Assembly.GetType(typeName);
		using (StringReader reader = new StringReader(text))
		{
			try
			{
				return GetSerializer(type, typeName).Deserialize(reader);
			}
			catch (InvalidOperationException)
			{
				return null;
			}
		}
	}
}
