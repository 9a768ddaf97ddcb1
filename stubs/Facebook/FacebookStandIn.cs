// Stand-in for the Facebook sign-in service (the Facebook SDK that the game's FacebookUtility calls):
// a session, the Graph answers about the user and the user's friends, posted activities and dialogs.
// No network: it answers from a local account file, on a later frame as the service would.
//
// The account file: FacebookStandIn.AccountFile, by default "stubs/Facebook/account.xml" taken from the
// current directory (the repository's root when the host is started from there as the README says;
// tests set their own path). None is shipped. It is read at each login:
//   <FacebookAccount id="1001" name="Ann Example" first_name="Ann" last_name="Example"
//                    locale="en_US" timezone="1" username="ann.example" gender="female" email="ann@example.com">
//     <Friend id="1002" name="Bob Example" installed="true" />
//     <Friend id="1003" name="Cy Example" />
//   </FacebookAccount>
// id and name are the user's; first_name, last_name, locale are "" and timezone 0 when left out;
// username, gender, email are answered only when given. A friend has the game installed when
// installed="true". A missing, empty or unreadable file, or one without an id, makes the login fail.
//
// Graph answers (the shapes the Facebook SDK gives): "me" -> Hashtable {id, name, first_name, last_name,
// timezone (int), locale[, username, gender, email]}; "me/friends" -> Hashtable {"data": ArrayList of
// Hashtable {id, name[, installed = true]}}. Posting an activity answers Hashtable {"id"}: the user's id,
// "_" and the count of activities posted. A dialog shows nothing (nothing is drawn): it is kept in
// ShownDialogs (not an SDK member) as its type, then ": key=value, key=value" in the parameters' order,
// and logged.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml;

public static class FacebookStandIn
{
	public static string AccountFile = Path.Combine("stubs", "Facebook", "account.xml");

	private static bool _sessionOpen;
	private static int _posted;
	private static XmlElement _account;

	public static readonly List<string> ShownDialogs = new List<string>();

	// The SDK's start-up; the stand-in has no app id or connection to set up.
	public static void Init()
	{
	}

	// Opens a session for the account in the account file; completion(null) when open, else completion(error).
	public static void Login(Action<string> completion)
	{
		StandInCallbacks.Later(() =>
		{
			string error = ReadAccount();
			_sessionOpen = error == null;
			completion(error);
		});
	}

	public static void Logout()
	{
		_sessionOpen = false;
		_account = null;
	}

	// path "me" or "me/friends"; completion(error, null) or completion(null, answer).
	public static void GraphRequest(string path, Action<string, object> completion)
	{
		StandInCallbacks.Later(() =>
		{
			if (!_sessionOpen)
				completion("No open Facebook session", null);
			else if (path == "me")
				completion(null, Me());
			else if (path == "me/friends")
				completion(null, Friends());
			else
				completion("Unknown graph path " + path, null);
		});
	}

	public static void PostActivity(string actionType, Dictionary<string, object> properties, Action<string, object> completion)
	{
		StandInCallbacks.Later(() =>
		{
			if (!_sessionOpen)
			{
				completion("No open Facebook session", null);
				return;
			}
			Hashtable answer = new Hashtable();
			answer["id"] = _account.GetAttribute("id") + "_" + ++_posted;
			completion(null, answer);
		});
	}

	public static void ShowDialog(string dialogType, Dictionary<string, string> parameters)
	{
		List<string> pairs = new List<string>();
		foreach (KeyValuePair<string, string> pair in parameters)
			pairs.Add(pair.Key + "=" + pair.Value);
		ShownDialogs.Add(dialogType + ": " + string.Join(", ", pairs));
		UnityEngine.Debug.Log("Facebook dialog " + ShownDialogs[ShownDialogs.Count - 1]);
	}

	private static string ReadAccount()
	{
		_account = null;
		if (!File.Exists(AccountFile) || new FileInfo(AccountFile).Length == 0)
			return "No Facebook account (" + AccountFile + ")";
		XmlDocument doc = new XmlDocument();
		try
		{
			doc.Load(AccountFile);
		}
		catch (XmlException e)
		{
			return "Facebook account file unreadable: " + e.Message;
		}
		if (doc.DocumentElement == null || doc.DocumentElement.GetAttribute("id") == string.Empty)
			return "No Facebook account (" + AccountFile + ")";
		_account = doc.DocumentElement;
		return null;
	}

	private static Hashtable Me()
	{
		Hashtable me = new Hashtable();
		me["id"] = _account.GetAttribute("id");
		me["name"] = _account.GetAttribute("name");
		me["first_name"] = _account.GetAttribute("first_name");
		me["last_name"] = _account.GetAttribute("last_name");
		me["locale"] = _account.GetAttribute("locale");
		string timezone = _account.GetAttribute("timezone");
		me["timezone"] = timezone == string.Empty ? 0 : int.Parse(timezone);
		foreach (string optional in new string[] { "username", "gender", "email" })
		{
			if (_account.HasAttribute(optional))
				me[optional] = _account.GetAttribute(optional);
		}
		return me;
	}

	private static Hashtable Friends()
	{
		ArrayList data = new ArrayList();
		foreach (XmlElement friend in _account.GetElementsByTagName("Friend"))
		{
			Hashtable entry = new Hashtable();
			entry["id"] = friend.GetAttribute("id");
			entry["name"] = friend.GetAttribute("name");
			if (friend.GetAttribute("installed") == "true")
				entry["installed"] = true;
			data.Add(entry);
		}
		Hashtable answer = new Hashtable();
		answer["data"] = data;
		return answer;
	}
}
