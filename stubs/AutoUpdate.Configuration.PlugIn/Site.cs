// Stand-in for the host's plug-in API: the site manifest classes, read and written by the host
// with XmlSerializer.
using System;
using System.Globalization;
using System.Xml;
using System.Xml.Serialization;
using AutoUpdate.Configuration.PlugIn.Utility;

namespace AutoUpdate.Configuration.PlugIn
{
	/// <summary>
	/// One site of the manifest and the applications installed on it.
	/// </summary>
	public class Site
	{
		public string code;
		public string authorizationCode;
		public SiteApplication[] applications;
	}

	/// <summary>
	/// One application of a site, owned by the plug-in class named in <see cref="plugIn"/>.
	/// </summary>
	public class SiteApplication
	{
		public string plugIn;
		public SiteApplicationConfiguration[] Configuration;
	}

	/// <summary>
	/// One config file of an application: its name, date and whole text.
	/// </summary>
	public class SiteApplicationConfiguration
	{
		[XmlAttribute]
		public string configDate;

		[XmlAttribute]
		public string configFileName;

		private string m_value;
		private string m_firstValue;
		private bool m_hasFirstValue;

		/// <summary>
		/// The file's whole text.
		/// </summary>
		[XmlText]
		public string Value
		{
			get { return m_value; }
			set
			{
				m_value = value;
				if (!m_hasFirstValue)
				{
					m_firstValue = value;
					m_hasFirstValue = true;
				}
			}
		}

		/// <summary>
		/// Stores the document's XML as the file's text.
		/// </summary>
		public void SetXmlData(XmlDocument doc)
		{
			Value = doc.OuterXml;
		}

		/// <summary>
		/// Returns a new document loaded from the file's text.
		/// </summary>
		public XmlDocument AsXmlDocument()
		{
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(Value);
			return doc;
		}

		/// <summary>
		/// Sets the value of an appSettings entry, adding the entry where it is missing.
		/// </summary>
		public void SetAppSetting(string key, string value)
		{
			XmlDocument doc = AsXmlDocument();
			XmlHelper.SetAddValue(doc, "configuration/appSettings", "key", key, value);
			SetXmlData(doc);
		}

		/// <summary>
		/// Dates the file now when its text differs from the text it was first loaded or set with.
		/// </summary>
		public void UpdateConfigDateIfNeeded()
		{
			if (m_value != m_firstValue)
				configDate = DateTime.Now.ToString("MM/dd/yyyy h:mm tt", CultureInfo.InvariantCulture);
		}
	}
}
