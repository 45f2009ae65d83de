using System.Text;
using System.Xml;
using AutoUpdate.Configuration.PlugIn;
using System;
using System.Globalization;
using MDSLocalAgent.Configuration.Plugin.Properties;

namespace MDSLocalAgent.Configuration.Plugin
{
    public sealed class MDSLocalAgentConfigurationPlugin : ApplicationPlugin
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MDSLocalAgentConfigurationPlugin"/> class.
        /// </summary>
        /// <param name="siteConfig">The site config.</param>
        /// <param name="siteApplication">The site application.</param>
        /// <param name="configRetriever">The config retriever.</param>
        public MDSLocalAgentConfigurationPlugin(Site siteConfig, SiteApplication siteApplication, IGlobalConfigRetriever configRetriever)
            : base(siteConfig, siteApplication, configRetriever)
        {

        }

        /// <summary>
        /// Gets a value indicating whether this application supports multiple instances.
        /// </summary>
        /// <value>
        ///   <c>true</c> if multiple instances are supported; otherwise, <c>false</c>.
        /// </value>
        public override bool SupportsMultiple
        {
            get
            {
                // A site may run more than one instance of this agent.
                return true;
            }
        }

        /// <summary>
        /// Gets the default application.
        /// </summary>
        /// <value>
        /// The default application.
        /// </value>
        public override string DefaultApplication
        {
            get
            {
                return "IntegrationMDSLocalAgent";
            }
        }

        /// <summary>
        /// Gets the default update directory.
        /// This indicates the system folder on the local host
        /// that contains the updated executable files.
        /// </summary>
        /// <value>
        /// The default update directory.
        /// </value>
        public override string DefaultUpdateDirectory
        {
            get
            {
                return "IntegrationMDSLocalAgentInstall";
            }
        }

        /// <summary>
        /// Gets the default installation directory.
        /// This is the folder on the local host where the
        /// executable needs to be installed on site server.
        /// </summary>
        /// <value>
        /// The default installation directory.
        /// </value>
        public override string DefaultInstallationDirectory
        {
            get
            {
                return "RENBEBEX.Integration.MDS.LocalAgent";
            }
        }

        /// <summary>
        /// Gets the name of the Windows service that corresponds with this application.
        /// </summary>
        /// <value>
        /// The name of the Windows service.
        /// </value>
        public override string ServiceName
        {
            get
            {
                return "ZenleZa HL7 LocalAgent";
            }
        }

        /// <summary>
        /// This should implement the updating of the configs that are associated with the
        /// app from the configuration template.  Any values that need to be customized before
        /// equipment starts running should be set here.
        /// </summary>
        public override void UpdateConfigs()
        {
            MDSLocalAgentConfiguration configControl = (MDSLocalAgentConfiguration)ConfigControl;

            // ge the local agent config file.
            SiteApplicationConfiguration appConfig = GetApplicationConfig("RENBEBEX.Integration.LocalAgent.ServiceLibrary.dll.config");

            // load in the template file.
            appConfig.SetXmlData(LoadTemplateConfigFile(appConfig));

            // create an XML document
            XmlDocument xmlData = appConfig.AsXmlDocument();

            // parse the configuration window parameters.
            XmlNode customProcessor = xmlData.SelectSingleNode("//configuration/RENBEBEX.Integration.LocalAgent.ServiceLibrary/serviceConfiguration/processors/add[@name='OutboundMDSProcessing']");
            // Rebuilds initData in the same key=value;key=value form that UpdateUI splits on ';'
            // and '='.
            customProcessor.Attributes["initData"].Value = string.Format("interfaceID={0};batchSize={1};pollingRate={2}", configControl.GetData("InterfaceID"), configControl.GetData("batchSize"), configControl.GetData("pollingRate"));

            // set the service url and adjust the application setting
            XmlAttribute serviceUrlNode = xmlData.SelectSingleNode("//configuration/system.serviceModel/client/endpoint[@binding='basicHttpBinding']").Attributes["address"];
            serviceUrlNode.Value = string.Format("{0}MDSService.asmx", configControl.GetData("TargetEnvironment"));

            // set the url security mode
            XmlNode securityModeNode = xmlData.SelectSingleNode("//configuration/system.serviceModel/bindings/basicHttpBinding/binding[@name='MDSServiceSoap']/security");
            // An address beginning with "https", in any case, gets Transport security; anything
            // else gets None.
            securityModeNode.Attributes["mode"].Value = serviceUrlNode.Value.StartsWith("https", StringComparison.OrdinalIgnoreCase) ? "Transport" : "None";

            // parse the serviceConfiguration settings.
            XmlNode serviceConfig = xmlData.SelectSingleNode("//configuration/RENBEBEX.Integration.LocalAgent.ServiceLibrary/serviceConfiguration");
            serviceConfig.Attributes["testMode"].Value = configControl.GetData("TestMode");
            serviceConfig.Attributes["accountID"].Value = configControl.GetData("AccountID");
            serviceConfig.Attributes["facilityID"].Value = configControl.GetData("FacilityID");
            serviceConfig.Attributes["userName"].Value = configControl.GetData("UserName");
            serviceConfig.Attributes["password"].Value = configControl.GetData("Password");

            // Write the edited document back; the changes above only touch the in-memory
            // XmlDocument until this call.
            appConfig.SetXmlData(xmlData);

            // customize the diagnostics settings.
            UpdateTraceSetting("LocalAgentTrace", configControl.GetData("LocalAgentTrace"));
            
            // Only the date parts are compared. A date picked by the user on another day wins;
            // otherwise the config date is left for UpdateConfigDateIfNeeded to decide.
            if (configControl.FileDate.ToDateString() != appConfig.configDate.ToDateString())
            {
                appConfig.configDate = configControl.FileDate;
            }
            else
            {
                appConfig.UpdateConfigDateIfNeeded();
            }

            // The application ends up with exactly one configuration file, this one.
            SiteApplication.Configuration = new SiteApplicationConfiguration[] { appConfig };
        }

        /// <summary>
        /// Creates the site configuration control.
        /// </summary>
        /// <returns>A configuration control.</returns>
        protected override ConfigControl CreateConfigControl()
        {
            return new MDSLocalAgentConfiguration(this);
        }

        /// <summary>
        /// Performs application-specific initializations of configuration data.
        /// </summary>
        protected override void InitConfigs()
        {
            // Time format used for the config date of a newly created file, for example
            // "03/07/2024 2:05 PM".
            string currentTimeString = DateTime.Now.ToString("MM/dd/yyyy h:mm tt", CultureInfo.InvariantCulture);

            SiteApplicationConfiguration appConfig = GetApplicationConfig("RENBEBEX.Integration.LocalAgent.ServiceLibrary.dll.config");
            // First use on a site: build the config from the template when no saved config exists
            // yet.
            if (appConfig == null)
            {
                appConfig = new SiteApplicationConfiguration();
                appConfig.configDate = currentTimeString;
                appConfig.configFileName = "RENBEBEX.Integration.LocalAgent.ServiceLibrary.dll.config";

                // load in the template file.
                appConfig.SetXmlData(LoadTemplateConfigFile(appConfig));
            }

            SiteApplication.Configuration = new SiteApplicationConfiguration[]
            {
                appConfig
            };
        }

        protected override string GetTemplateConfigFileName(SiteApplicationConfiguration config)
        {
            // File names match without regard to case; only the local agent config gets its own
            // template, and other files use the base lookup.
            if (config.configFileName.ToLower() != "RENBEBEX.Integration.LocalAgent.ServiceLibrary.dll.config".ToLower())
            {
                return base.GetTemplateConfigFileName(config);
            }
            else
            {
                return "RENBEBEX.Integration.MDS.LocalAgent.ServiceLibrary.dll.config.template";
            }
        }

        public override string ValidateConfigurations()
        {
            // Keep the base class messages; this plugin only adds its own.
            StringBuilder sb = new StringBuilder(base.ValidateConfigurations());

            Guid guidValue;

            //InterfaceID needs to be GUID field
            if (Guid.TryParse(ConfigControl.GetData("InterfaceID"), out guidValue) == false)
            {
                // One line per error, prefixed with the application and the field's screen label.
                sb.AppendFormat("{0}: {1} is not a valid GUID.\r\n", Application, ConfigControl.GetFieldLabel("InterfaceID"));
            }

            return sb.ToString();
        }
    }
}
