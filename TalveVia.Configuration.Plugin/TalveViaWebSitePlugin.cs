using AutoUpdate.Configuration.PlugIn;

namespace TalveVia.Configuration.Plugin
{
	/// <summary>
	/// Defines a plug-in for the Auto-Update application's configuration interface which is used to maintaing site
	/// end-user configuration settings. This type will handle the TalveVia client web site.
	/// </summary>
	public sealed class TalveViaWebSitePlugin : ApplicationPlugin
	{
		#region [ Constructors ]

		/// <summary>
		/// Creates a new instance of the <see cref="TalveViaWebSitePlugin"/> plugin handler.
		/// </summary>
		/// <param name="siteConfig"><see cref="Site"/> object for the current site.</param>
		/// <param name="siteApplication"><see cref="SiteApplication"/> object for the current site.</param>
		/// <param name="configRetriever"><see cref="IGlobalConfigRetriever"/> object used for parsing various manifests.</param>
		public TalveViaWebSitePlugin(Site siteConfig, SiteApplication siteApplication, IGlobalConfigRetriever configRetriever)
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
		/// Gets the seed application name used for this the default CorrespondingApp.
		/// </summary>
		public override string DefaultApplication
		{
			get
			{
				return "TalveViaWebSite";
			}
		}

		/// <summary>
		/// Gets the default update directory to use if one is not specified in the site manifest.
		/// </summary>
		public override string DefaultUpdateDirectory
		{
			get
			{
				return "TalveViaClientWebsite";
			}
		}

		/// <summary>
		/// Gets the default installation directory to use if one is not specified in the site manifest.
		/// </summary>
		public override string DefaultInstallationDirectory
		{
			get
			{
				// The install path is fixed, unlike the relative names the service plug-ins use.
				return "C:\\Inetpub\\wwwroot\\TalveVia";
			}
		}

		/// <summary>
		/// Gets the service name for this <see cref="IApplicationPlugin"/>.
		/// </summary>
		public override string ServiceName
		{
			get
			{
				return "TalveVia Client Website";
			}
		}

		#endregion

        #region [ Methods ]

        /// <summary>
        /// Updates configurations.
        /// </summary>
        public override void UpdateConfigs()
        {
        }

        /// <summary>
        /// Creates the user control used for editing this configuration.
        /// </summary>
        /// <returns></returns>
        protected override ConfigControl CreateConfigControl()
        {
            // Returning null gives this plug-in no editing screen, so there is nothing for
            // UpdateConfigs to read.
            return null;
        }

        /// <summary>
        /// Gets a value indicating whether the configurations are valid; always true.
        /// </summary>
        public override bool IsValid
        {
            get
            {
                // Always true, since this plug-in collects no input that could fail.
                return true;
            }
        }

		/// <summary>
		/// Initializes any site configurations managed by this <see cref="IApplicationPlugin"/>.
		/// </summary>
		protected override void InitConfigs()
		{
			
		}

		#endregion
	}
}
