using System;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml;
using AutoUpdate.Configuration.PlugIn;
using System.Data;

namespace TalveVia.Configuration.Plugin
{
	/// <summary>
	/// Defines a plug-in for the Auto-Update application's configuration interface which is used to maintaing site
	/// end-user configuration settings. This type will handle the configuration of the TalveVia local agent service.
	/// </summary>
	public sealed class TalveViaConfigurationPlugin : ApplicationPlugin
	{
		#region [ Constructors ]

		/// <summary>
		/// Creates a new instance of the <see cref="TalveViaConfigurationPlugin"/> plugin handler.
		/// </summary>
		/// <param name="siteConfig"><see cref="Site"/> object for the current site.</param>
		/// <param name="siteApplication"><see cref="SiteApplication"/> object for the current site.</param>
		/// <param name="configRetriever"><see cref="IGlobalConfigRetriever"/> object used for parsing various manifests.</param>
		public TalveViaConfigurationPlugin(Site siteConfig, SiteApplication siteApplication, IGlobalConfigRetriever configRetriever)
			: base(siteConfig, siteApplication, configRetriever)
		{
		}

		#endregion

		#region [ Properties ]

		public override bool SupportsMultiple
		{
			get
			{
				// Returning true lets a site hold more than one instance of this application.
				return true;
			}
		}

		/// <summary>
		/// Gets the seed application name used for this the default CorrespondingApp.
		/// </summary>
		public override string DefaultApplication
		{
			get
			{
				return "TalveVia";
			}
		}

		/// <summary>
		/// Gets the default update directory to use if one is not specified in the site manifest.
		/// </summary>
		public override string DefaultUpdateDirectory
		{
			get
			{
				return "TalveViaLocalAgent";
			}
		}

		/// <summary>
		/// Gets the default installation directory to use if one is not specified in the site manifest.
		/// </summary>
		public override string DefaultInstallationDirectory
		{
			get
			{
				return "TalveVia Local Agent";
			}
		}

		/// <summary>
		/// Gets the service name for this <see cref="IApplicationPlugin"/>.
		/// </summary>
		public override string ServiceName
		{
			get
			{
				return "TalveVia Local Agent";
			}
		}

		#endregion

		#region [ Methods ]

		/// <summary>
		/// Updates configurations.
		/// </summary>
		public override void UpdateConfigs()
		{
			TalveViaConfiguration configControl = (TalveViaConfiguration)this.ConfigControl;
			SiteApplicationConfiguration dotNetConfig = this.GetApplicationConfig("RENBEBEX.TalveVia.Service.dll.config");

			// Both files are rebuilt from their templates, so only the fields set below are kept
			// from the screen.
			dotNetConfig.SetXmlData(this.LoadTemplateConfigFile(dotNetConfig));

			// Update the values
            dotNetConfig.SetAppSetting("RootAppURL", configControl.GetData("RootAppURL"));
            dotNetConfig.SetAppSetting("DataRootPath", configControl.GetData("DataRootPath"));
            dotNetConfig.SetAppSetting("EnsureDataRootPathEncryption", configControl.GetData("EnsureDataRootPathEncryption"));
			dotNetConfig.SetAppSetting("WorkItemPollingRateInMinutes", configControl.GetData("WorkItemPollingRateInMinutes"));
			dotNetConfig.SetAppSetting("TargetMinutesPastTheHour", configControl.GetData("TargetMinutesPastTheHour"));

			dotNetConfig.SetAppSetting("TalveViaInstanceID", configControl.GetData("TalveViaInstanceID"));

			dotNetConfig.SetAppSetting("MaximumAdminHxAge", configControl.GetData("MaximumAdminHxAge"));

			dotNetConfig.SetAppSetting("AccountID", configControl.GetData("AccountID"));


			// Takes the file name that UpdateUI read. UpdateUI must therefore have run with a
			// service config present, or this lookup cannot succeed.
			SiteApplicationConfiguration remotingConfig = this.GetApplicationConfig(configControl.RemotingConfigFile);

			// Set the config file date.
			remotingConfig.configDate = configControl.FileDate;
			// Reset from the template before the provider node is looked up, so the attributes
			// below must exist in that template.
			remotingConfig.SetXmlData(this.LoadTemplateConfigFile(remotingConfig));

			// Get the actual remting config file for updating
			XmlDocument doc = remotingConfig.AsXmlDocument();
			// Uses the same type string as the screen, so the two have to change together.
			XmlNode node = doc.SelectSingleNode("//configuration/system.runtime.remoting/application/channels/channel[@ref='http']/clientProviders/provider[@type='RENBEBEX.TalveVia.Client.Communications.SecurityClientChannelSinkProvider,RENBEBEX.TalveVia.Client']");

			// Apply UI fields to the remoting provider
			node.Attributes["AccountID"].Value = configControl.GetData("AccountID");
			node.Attributes["FacilityID"].Value = configControl.GetData("FacilityID");
			node.Attributes["UserName"].Value = configControl.GetData("UserName");
			node.Attributes["Password"].Value = configControl.GetData("Password");

			// Update Remoting config
			remotingConfig.SetXmlData(doc);

			// Set the config file date.
			if (configControl.FileDate.ToDateString() != dotNetConfig.configDate.ToDateString())
				dotNetConfig.configDate = configControl.FileDate;
			else
				dotNetConfig.UpdateConfigDateIfNeeded();

			// Update trace setting
			this.UpdateTraceSetting("TalveViaTrace", configControl.GetData("TalveViaTrace"));

			// Update configs to site manifest memory
			this.SiteApplication.Configuration = new[]
													 {
														 dotNetConfig,
														 remotingConfig
													 };
		}

		/// <summary>
		/// Determines if configurations are valid.
		/// </summary>
		/// <returns>String containing error messages, or blank string if configurations are valid.</returns>
		public override string ValidateConfigurations()
		{
			StringBuilder validateMessages = new StringBuilder(base.ValidateConfigurations());

            string pollRateMins = ConfigControl.GetData("WorkItemPollingRateInMinutes");

            if (!string.IsNullOrEmpty(pollRateMins))
            {
                // Text that is not a whole number, such as a fraction read from an old
                // millisecond setting, counts as 0 and so is reported below.
                int.TryParse(pollRateMins, out int pollRate);

                // The range runs from 1 minute to 1440 minutes, which is one day.
                if( pollRate < 1 || pollRate > 1440 )
                {
                    validateMessages.AppendFormat("Valid values for {0} are between 1 and 1440",
                        ConfigControl.GetFieldLabel("WorkItemPollingRateInMinutes"));
                    validateMessages.AppendLine();
                }
            }

			return validateMessages.ToString();
		}

		/// <summary>
		/// Creates the user control used for editing this configuration.
		/// </summary>
		/// <returns></returns>
		protected override ConfigControl CreateConfigControl()
		{
			return new TalveViaConfiguration(this);
		}

		/// <summary>
		/// Initializes any site configurations managed by this <see cref="IApplicationPlugin"/>.
		/// </summary>
		protected override void InitConfigs()
		{
			
			// The format matches what DateTime.Parse reads back in the screen; both use the
			// invariant culture, so the "tt" marker is always AM or PM.
			string configDate = DateTime.Now.ToString("MM/dd/yyyy h:mm tt", CultureInfo.InvariantCulture);
			SiteApplicationConfiguration dotNetConfig = this.GetApplicationConfig("RENBEBEX.TalveVia.Service.dll.config");

			if (dotNetConfig == null)
			{
				dotNetConfig = new SiteApplicationConfiguration();
				dotNetConfig.configDate = configDate;
				dotNetConfig.configFileName = "RENBEBEX.TalveVia.Service.dll.config";
				dotNetConfig.SetXmlData(this.LoadTemplateConfigFile(dotNetConfig));
			}

			System.Configuration.Configuration config = this.GetDotNetAppConfig(dotNetConfig);
			// Throws if the template or file has no RemotingConfigFile key. Only an empty value
			// falls back to the default below.
			string remotingFile = Path.GetFileName(config.AppSettings.Settings["RemotingConfigFile"].Value);

			if (string.IsNullOrEmpty(remotingFile))
				remotingFile = "RemotingConfig.xml";

			// An existing remoting file is kept as it is. A new one is built from its template
			// with the same date as the service config.
			SiteApplicationConfiguration remotingConfig = this.GetApplicationConfig(remotingFile);

			if (remotingConfig == null)
			{
				remotingConfig = new SiteApplicationConfiguration();
				remotingConfig.configDate = configDate;
				remotingConfig.configFileName = remotingFile;
				remotingConfig.SetXmlData(this.LoadTemplateConfigFile(remotingConfig));
			}

			// Update the site app with the configuration we retrieved
			this.SiteApplication.Configuration = new[]
													 {
														 dotNetConfig,
														 remotingConfig
													 };
		}

		#endregion
	}
}
