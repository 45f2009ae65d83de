using System;
using System.Configuration;
using System.Globalization;
using System.Text;
using AutoUpdate.Configuration.PlugIn;
using System.Data;

namespace TalveVia.Configuration.Plugin
{
	/// <summary>
	/// Defines a plug-in for the Auto-Update application's configuration interface which is used to maintaing site
	/// end-user configuration settings. This type will handle the configuration of the TalveVia local agent service.
	/// </summary>
	public sealed class TalveViaV2ConfigurationPlugin : ApplicationPlugin
    {
        #region [ Members ]

        #endregion
		#region [ Constructors ]

		/// <summary>
        /// Creates a new instance of the <see cref="TalveViaV2ConfigurationPlugin"/> plugin handler.
		/// </summary>
		/// <param name="siteConfig"><see cref="Site"/> object for the current site.</param>
		/// <param name="siteApplication"><see cref="SiteApplication"/> object for the current site.</param>
		/// <param name="configRetriever"><see cref="IGlobalConfigRetriever"/> object used for parsing various manifests.</param>
		public TalveViaV2ConfigurationPlugin(Site siteConfig, SiteApplication siteApplication, IGlobalConfigRetriever configRetriever)
			: base(siteConfig, siteApplication, configRetriever)
		{
		}

		#endregion

        #region [ Properties ]
        /// <summary>
        /// Returning true lets a site hold more than one instance of this application.
        /// </summary>
        public override bool SupportsMultiple
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Gets the seed application name used for this custom application plugin, unless the CorrespondingApp tag is set for the application within the Site.Manifest.
		/// </summary>
        public override string ApplicationDisplay
		{
			get
			{
                // This is the name shown for the application unless the site manifest names a
                // corresponding app.
                return "TalveViaV2";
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
                // This differs from the first-generation plug-in's update directory, so the two
                // versions can update independently.
                return "TalveViaLocalAgentV2";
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
            TalveViaV2Configuration configControl = (TalveViaV2Configuration)this.ConfigControl;
            SiteApplicationConfiguration dotNetConfig = this.GetApplicationConfig("RENBEBEX.TalveVia.Service.dll.config");

            // The file is rebuilt from the v2 template each time, so only the keys set below keep
            // their edited values. Any other hand edit is lost. The line fails if the config entry
            // is missing.
            dotNetConfig.SetXmlData(this.LoadTemplateConfigFile(dotNetConfig));

            // Update the values
            dotNetConfig.SetAppSetting("RootAppURL", configControl.GetData("RootAppURL"));
            dotNetConfig.SetAppSetting("DataRootPath", configControl.GetData("DataRootPath"));
            dotNetConfig.SetAppSetting("EnsureDataRootPathEncryption", configControl.GetData("EnsureDataRootPathEncryption"));
            // The value is written in minutes under its own key. The older millisecond key is only
            // ever read, never written.
            dotNetConfig.SetAppSetting("WorkItemPollingRateInMinutes", configControl.GetData("WorkItemPollingRateInMinutes"));
            dotNetConfig.SetAppSetting("TargetMinutesPastTheHour", configControl.GetData("TargetMinutesPastTheHour"));
            dotNetConfig.SetAppSetting("TalveViaInstanceID", configControl.GetData("TalveViaInstanceID"));
            dotNetConfig.SetAppSetting("AccountID", configControl.GetData("AccountID"));

            // This stores the checkbox value as the string that GetData returns for it.
            dotNetConfig.SetAppSetting("AllowPHIIfNotEncrypted", configControl.GetData("AllowPHIIfNotEncrypted") );

            // Set the config file date.
            if (configControl.FileDate.ToDateString() != dotNetConfig.configDate.ToDateString())
                dotNetConfig.configDate = configControl.FileDate;
            else
                dotNetConfig.UpdateConfigDateIfNeeded();

            // Update trace setting
            this.UpdateTraceSetting("TalveViaTrace", configControl.GetData("TalveViaTrace"));

            // Update configs to site manifest memory
            this.SiteApplication.Configuration = new SiteApplicationConfiguration[]
				                                     {
					                                     dotNetConfig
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
                // Text that is not a whole number, for example "1.5" read from an old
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
            return new TalveViaV2Configuration(this);
        }

        /// <summary>
        /// Gets the file name for the Template Configuration.  If this is specified, it is what will be used
        /// when a new configuration is created.  Not specifying a file name here will result the the config
        /// being initialized to a basic configuration containing an appSettings section.
        /// </summary>
        /// <param name="config">The <see cref="SiteApplicationConfiguration"/> that will be used when determining the file name.</param>
        /// <returns></returns>
        protected override string GetTemplateConfigFileName(SiteApplicationConfiguration config)
        {
            // Used both for new files and for the rebuild in UpdateConfigs.
            return "RENBEBEX.TalveVia.Service.dll.config.v2.template";
        }
        

		/// <summary>
		/// Initializes any site configurations managed by this <see cref="IApplicationPlugin"/>.
		/// </summary>
		protected override void InitConfigs()
		{
            
            // The format matches what DateTime.Parse reads back in UpdateUI; both use the
            // invariant culture, so the "tt" marker is always AM or PM.
            string configDate = DateTime.Now.ToString("MM/dd/yyyy h:mm tt", CultureInfo.InvariantCulture);
            SiteApplicationConfiguration dotNetConfig = this.GetApplicationConfig("RENBEBEX.TalveVia.Service.dll.config");

            if (dotNetConfig == null)
            {
                dotNetConfig = new SiteApplicationConfiguration();
                dotNetConfig.configDate = configDate;
                dotNetConfig.configFileName = "RENBEBEX.TalveVia.Service.dll.config";
                dotNetConfig.SetXmlData(LoadTemplateConfigFile(dotNetConfig));
            }

            // Loads the file as a .NET configuration, which checks it early. The result is not
            // used.
            this.GetDotNetAppConfig(dotNetConfig);

            // Update the site app with the configuration we retrieved
            this.SiteApplication.Configuration = new[] { dotNetConfig };
		}

		#endregion
	}
}
