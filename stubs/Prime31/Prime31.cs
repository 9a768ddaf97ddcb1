// Stand-in for Prime31's shared helpers: Prime31.Utils (logObject writes an object, e.g. a Facebook
// answer made of Hashtables and ArrayLists, to the log) and Prime31.MonoBehaviourGUI (the base class of
// Prime31's on-screen test menus; the game's SocialGUIManager derives from it and draws nothing).
using System.Collections;
using System.Text;
using UnityEngine;

namespace Prime31
{
	public static class Utils
	{
		public static void logObject(object obj)
		{
			StringBuilder sb = new StringBuilder();
			Write(sb, obj);
			Debug.Log(sb.ToString());
		}

		private static void Write(StringBuilder sb, object obj)
		{
			IDictionary dict = obj as IDictionary;
			IList list = obj as IList;
			if (dict != null)
			{
				sb.Append("{");
				bool first = true;
				foreach (DictionaryEntry entry in dict)
				{
					if (!first)
						sb.Append(", ");
					first = false;
					sb.Append(entry.Key).Append(": ");
					Write(sb, entry.Value);
				}
				sb.Append("}");
			}
			else if (list != null)
			{
				sb.Append("[");
				for (int i = 0; i < list.Count; i++)
				{
					if (i > 0)
						sb.Append(", ");
					Write(sb, list[i]);
				}
				sb.Append("]");
			}
			else
			{
				sb.Append(obj == null ? "null" : obj.ToString());
			}
		}
	}

	public class MonoBehaviourGUI : MonoBehaviour
	{
	}
}
