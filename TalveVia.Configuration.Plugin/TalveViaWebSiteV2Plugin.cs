/*
 * Connects the TalveVia client website to the AutoUpdate configuration host, with fixed defaults
 * and one XML settings file. InitConfigs reuses that file or builds it from the template, stamped
 * with the current time. UpdateConfigs reads the TalveViaWebSiteV2Configuration control, reloads
 * the template, applies RequireSSL and reconciles the date. Both methods leave
 * SiteApplication.Configuration holding only this one file.
 */
using System;
using System.Globalization;
using System.Windows;
using AutoUpdate.Configuration.PlugIn;

namespace TalveVia.Configuration.Plugin
{
	public sealed class TalveViaWebSiteV2Plugin : ApplicationPlugin
	{
		#region constructors

		public TalveViaWebSiteV2Plugin(Site siteConfig, SiteApplication siteApplication, IGlobalConfigRetriever configRetriever) : base(siteConfig, siteApplication, configRetriever)
		{
		}

		#endregion

		#region properties

		public override bool SupportsMultiple { get { return true; } }
		public override string ApplicationDisplay { get { return "TalveViaWebSiteV2"; } }
		public override string DefaultApplication { get { return "TalveViaWebSite"; } }
		public override string DefaultUpdateDirectory { get { return "TalveViaClientWebsiteV2"; } }
		public override string DefaultInstallationDirectory { get { return @"C:\Inetpub\wwwroot\TalveVia"; } }
		public override string ServiceName { get { return "TalveVia Client Website"; } }
		public override void UpdateConfigs()
		{
			TalveViaWebSiteV2Configuration configControl = (TalveViaWebSiteV2Configuration) ConfigControl;

			// Update main website configuration.
			var websiteConfig = GetApplicationConfig("TalveViaClientWebSiteConfigurationSettings.xml");
			// Reloading the template replaces the earlier XML, so RequireSSL has to be written
			// after this step or the template would overwrite it.
			websiteConfig.SetXmlData(LoadTemplateConfigFile(websiteConfig));
			websiteConfig.SetAppSetting("RequireSSL", configControl.GetData("RequireSSL"));
			// Only the date-string forms are compared. If the control's file date differs, that
			// date is taken; otherwise the base class decides whether to refresh the date.
			if (configControl.FileDate.ToDateString() != websiteConfig.configDate.ToDateString())
			{
				websiteConfig.configDate = configControl.FileDate;
			}
			else
			{
				websiteConfig.UpdateConfigDateIfNeeded();
			}

			SiteApplication.Configuration = new[] { websiteConfig };
		}

		protected override ConfigControl CreateConfigControl()
		{
			return new TalveViaWebSiteV2Configuration(this);
		}

		public override bool IsValid { get { return true; } }

		protected override void InitConfigs()
		{
			// The invariant culture keeps the stored format the same whatever the machine's
			// regional settings are.
			string date = DateTime.Now.ToString("MM/dd/yyyy h:mm tt", CultureInfo.InvariantCulture);

			var websiteConfig = GetApplicationConfig("TalveViaClientWebSiteConfigurationSettings.xml");
			if (websiteConfig == null)
			{
				websiteConfig = new SiteApplicationConfiguration();
				websiteConfig.configDate = date;
				websiteConfig.configFileName = "TalveViaClientWebSiteConfigurationSettings.xml";
				websiteConfig.SetXmlData(LoadTemplateConfigFile(websiteConfig));
			}

			// The whole array is replaced, so any other configuration entries are dropped.
			SiteApplication.Configuration = new[] { websiteConfig };
		}

		protected override string GetTemplateConfigFileName(AutoUpdate.Configuration.PlugIn.SiteApplicationConfiguration config)
		{
			return "TalveViaClientWebSiteConfigurationSettings.xml.template";
		}
		#endregion 
	}
}
