// Stand-in for the host's plug-in API: the base class of every configuration plug-in.
using System;
using System.Configuration;
using System.IO;
using System.Xml;
using AutoUpdate.Configuration.PlugIn.Utility;

namespace AutoUpdate.Configuration.PlugIn
{
	/// <summary>
	/// A plug-in that creates one site application's config files from templates, shows their
	/// settings page and writes the page's values back into the files.
	/// </summary>
	public abstract class ApplicationPlugin
	{
		/// <summary>
		/// The service manager config that the client update service plug-in creates.
		/// </summary>
		private const string ServiceManagerConfigFileName = @"..\SigmaCare.AutoUpdate.ServiceManager.exe.config";

		private readonly IGlobalConfigRetriever m_configRetriever;
		private ConfigControl m_configControl;
		private bool m_configControlCreated;

		protected ApplicationPlugin(Site siteConfig, SiteApplication siteApplication, IGlobalConfigRetriever configRetriever)
		{
			SiteConfig = siteConfig;
			SiteApplication = siteApplication;
			m_configRetriever = configRetriever;
			InitConfigs();
		}

		#region Properties

		public Site SiteConfig { get; private set; }

		public SiteApplication SiteApplication { get; private set; }

		public abstract bool SupportsMultiple { get; }

		public abstract string DefaultApplication { get; }

		public abstract string DefaultUpdateDirectory { get; }

		public abstract string DefaultInstallationDirectory { get; }

		public abstract string ServiceName { get; }

		public virtual bool CanChangeUpdateDirectory
		{
			get { return true; }
		}

		public virtual bool CanRemove
		{
			get { return true; }
		}

		public virtual string ApplicationDisplay
		{
			get { return DefaultApplication; }
		}

		/// <summary>
		/// The name that validation messages start with.
		/// </summary>
		public string Application
		{
			get { return ApplicationDisplay; }
		}

		public virtual bool IsValid
		{
			get { return string.IsNullOrEmpty(ValidateConfigurations()); }
		}

		/// <summary>
		/// The settings page, made once and filled from the config files; null where the plug-in
		/// has no page.
		/// </summary>
		public ConfigControl ConfigControl
		{
			get
			{
				if (!m_configControlCreated)
				{
					m_configControlCreated = true;
					m_configControl = CreateConfigControl();
					if (m_configControl != null)
						m_configControl.UpdateUI(this);
				}
				return m_configControl;
			}
		}

		/// <summary>
		/// The site's service manager config, the one the trace switches of every plug-in live in.
		/// </summary>
		public SiteApplicationConfiguration ServiceManagerConfig
		{
			get
			{
				if (SiteConfig.applications == null)
					return null;

				foreach (SiteApplication application in SiteConfig.applications)
				{
					SiteApplicationConfiguration config = FindConfig(application, ServiceManagerConfigFileName);
					if (config != null)
						return config;
				}
				return null;
			}
		}

		#endregion

		#region Methods

		public abstract void UpdateConfigs();

		public virtual string ValidateConfigurations()
		{
			return string.Empty;
		}

		protected abstract ConfigControl CreateConfigControl();

		protected abstract void InitConfigs();

		protected virtual string GetTemplateConfigFileName(SiteApplicationConfiguration config)
		{
			return Path.GetFileName(config.configFileName) + ".template";
		}

		/// <summary>
		/// Returns this application's config file with the given name, ignoring case; null where
		/// there is none.
		/// </summary>
		public SiteApplicationConfiguration GetApplicationConfig(string fileName)
		{
			return FindConfig(SiteApplication, fileName);
		}

		private static SiteApplicationConfiguration FindConfig(SiteApplication application, string fileName)
		{
			if (application.Configuration == null)
				return null;

			foreach (SiteApplicationConfiguration config in application.Configuration)
			{
				if (string.Equals(config.configFileName, fileName, StringComparison.OrdinalIgnoreCase))
					return config;
			}
			return null;
		}

		/// <summary>
		/// Loads the config's template from the Templates folder beside the plug-in's assembly; a
		/// plug-in that names no template gets a basic configuration with an appSettings section.
		/// </summary>
		public XmlDocument LoadTemplateConfigFile(SiteApplicationConfiguration config)
		{
			string templateName = GetTemplateConfigFileName(config);
			XmlDocument doc = new XmlDocument();
			if (string.IsNullOrEmpty(templateName))
				doc.LoadXml("<configuration><appSettings /></configuration>");
			else
				doc.Load(Path.Combine(Path.GetDirectoryName(GetType().Assembly.Location), "Templates", templateName));
			return doc;
		}

		/// <summary>
		/// Opens the config's text as a .NET configuration; null for no config or no text.
		/// </summary>
		public System.Configuration.Configuration GetDotNetAppConfig(SiteApplicationConfiguration config)
		{
			if (config == null || string.IsNullOrEmpty(config.Value))
				return null;

			string fileName = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".config");
			File.WriteAllText(fileName, config.Value);
			ExeConfigurationFileMap map = new ExeConfigurationFileMap();
			map.ExeConfigFilename = fileName;
			return ConfigurationManager.OpenMappedExeConfiguration(map, ConfigurationUserLevel.None);
		}

		/// <summary>
		/// Sets a trace switch of the service manager config, adding it where it is missing.
		/// </summary>
		protected void UpdateTraceSetting(string switchName, string value)
		{
			SiteApplicationConfiguration config = ServiceManagerConfig;
			XmlDocument doc = config.AsXmlDocument();
			XmlHelper.SetAddValue(doc, "configuration/system.diagnostics/switches", "name", switchName, value);
			config.SetXmlData(doc);
		}

		protected string GetGlobalConfig(string name)
		{
			return m_configRetriever.GetGlobalConfig(name);
		}

		#endregion
	}
}
