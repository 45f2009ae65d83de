// Stand-in for the host's plug-in API: the XML helper behind its appSettings and trace switch
// setters.
using System.Xml;

namespace AutoUpdate.Configuration.PlugIn.Utility
{
	public static class XmlHelper
	{
		/// <summary>
		/// Sets the value attribute of the add element keyed by <paramref name="keyAttribute"/>
		/// under the elements of <paramref name="path"/> (such as "configuration/appSettings"),
		/// adding every missing element.
		/// </summary>
		public static void SetAddValue(XmlDocument doc, string path, string keyAttribute, string key, string value)
		{
			XmlNode parent = doc;
			foreach (string name in path.Split('/'))
				parent = parent[name] ?? parent.AppendChild(doc.CreateElement(name));

			XmlElement add = null;
			foreach (XmlNode child in parent.ChildNodes)
			{
				XmlElement element = child as XmlElement;
				if (element != null && element.Name == "add" && element.GetAttribute(keyAttribute) == key)
				{
					add = element;
					break;
				}
			}

			if (add == null)
			{
				add = doc.CreateElement("add");
				add.SetAttribute(keyAttribute, key);
				parent.AppendChild(add);
			}
			add.SetAttribute("value", value);
		}
	}
}
