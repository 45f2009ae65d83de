/*
 * Supplies the client update service plugin for the auto-update configuration tool. InitConfigs
 * makes sure the site application holds three config files: the service dll, the engine dll and
 * the service manager exe. Each missing file is built from its template and stamped with the
 * current time. CreateConfigControl builds the control that displays these files. UpdateConfigs
 * rebuilds each file from its template, fills in site codes, the global endpoint address, the
 * control's date and the trace switch, and stores the files in the same order. The property
 * overrides fix the default names and forbid removal, multiple instances and update directory
 * changes.
 */
namespace ClientUpdateService.Configuration.Plugin
{
    using AutoUpdate.Configuration.PlugIn;
    using System;
    using System.CodeDom.Compiler;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Runtime.CompilerServices;
    using System.Xml;

    public sealed class ClientUpdateServiceConfigurationPlugin : ApplicationPlugin
    {
        public ClientUpdateServiceConfigurationPlugin(Site siteConfig, SiteApplication siteApplication, IGlobalConfigRetriever configRetriever) : base(siteConfig, siteApplication, configRetriever)
        {
        }

        protected override ConfigControl CreateConfigControl()
        {
            return new ClientUpdateServiceConfiguration(this);
        }

        protected override void InitConfigs()
        {
            // Month-first text under the invariant culture, the form the control parses back with
            // DateTime.Parse.
            string configDate = DateTime.Now.ToString("MM/dd/yyyy h:mm tt", CultureInfo.InvariantCulture);
            SiteApplicationConfiguration configFile = base.GetApplicationConfig("ZenleZa.AutoUpdate.ClientUpdateService.dll.config");
            // Only a missing file is created; an existing file keeps its stored date and XML.
            if (configFile == null)
            {
                configFile = new SiteApplicationConfiguration();
                configFile.configDate = configDate;
                configFile.configFileName = "ZenleZa.AutoUpdate.ClientUpdateService.dll.config";
                configFile.SetXmlData(base.LoadTemplateConfigFile(configFile));
            }
            SiteApplicationConfiguration engineConfigFile = base.GetApplicationConfig("ZenleZa.AutoUpdate.Engine.dll.config");
            if (engineConfigFile == null)
            {
                engineConfigFile = new SiteApplicationConfiguration();
                engineConfigFile.configDate = configDate;
                engineConfigFile.configFileName = "ZenleZa.AutoUpdate.Engine.dll.config";
                engineConfigFile.SetXmlData(base.LoadTemplateConfigFile(engineConfigFile));
            }
            SiteApplicationConfiguration serviceManagerConfigFile = base.GetApplicationConfig(@"..\SigmaCare.AutoUpdate.ServiceManager.exe.config");
            if (serviceManagerConfigFile == null)
            {
                serviceManagerConfigFile = new SiteApplicationConfiguration();
                serviceManagerConfigFile.configDate = configDate;
                serviceManagerConfigFile.configFileName = @"..\SigmaCare.AutoUpdate.ServiceManager.exe.config";
                serviceManagerConfigFile.SetXmlData(base.LoadTemplateConfigFile(serviceManagerConfigFile));
            }
            // The new array replaces everything the site application held, leaving exactly these
            // three files in this order.
            base.SiteApplication.Configuration = new SiteApplicationConfiguration[] { configFile, engineConfigFile, serviceManagerConfigFile };
        }

        public override void UpdateConfigs()
        {
            List<SiteApplicationConfiguration> list = new List<SiteApplicationConfiguration>();
            // The cast requires the control built by CreateConfigControl; any other type throws
            // InvalidCastException.
            ClientUpdateServiceConfiguration configControl = (ClientUpdateServiceConfiguration) this.ConfigControl;
            // No null check here, so InitConfigs must have added the file first or the next line
            // throws.
            SiteApplicationConfiguration configFile = base.GetApplicationConfig("ZenleZa.AutoUpdate.ClientUpdateService.dll.config");
            // Reloading the template drops earlier edits before the site's account and
            // authorization codes are written in.
            configFile.SetXmlData(base.LoadTemplateConfigFile(configFile));
            configFile.SetAppSetting("AccountCode", base.SiteConfig.code);
            configFile.SetAppSetting("AuthorizationCode", base.SiteConfig.authorizationCode);
            list.Add(configFile);
            configFile = base.GetApplicationConfig("ZenleZa.AutoUpdate.Engine.dll.config");
            // The engine file takes the control's date, while the service dll file keeps its
            // stored date.
            configFile.configDate = configControl.FileDate;
            XmlDocument xmlData = base.LoadTemplateConfigFile(configFile);
            // The template must contain an EndPointAddress appSetting; otherwise SelectSingleNode
            // returns null and this line throws.
            xmlData.SelectSingleNode(@"//configuration/appSettings/add[@key='EndPointAddress']").Attributes["value"].Value = base.GetGlobalConfig("AutoUpdateEndpointAddress");
            configFile.SetXmlData(xmlData);
            list.Add(configFile);
            configFile = base.GetApplicationConfig(@"..\SigmaCare.AutoUpdate.ServiceManager.exe.config");
            configFile.SetXmlData(base.LoadTemplateConfigFile(configFile));
            configFile.SetXmlData(configFile.AsXmlDocument());
            // Only the date parts, as ToDateString renders them, are compared: a different day
            // from the control overwrites the stored date, and on the same day
            // UpdateConfigDateIfNeeded decides.
            if (configControl.FileDate.ToDateString() != configFile.configDate.ToDateString())
            {
                configFile.configDate = configControl.FileDate;
            }
            else
            {
                configFile.UpdateConfigDateIfNeeded();
            }
            // The value is the one UpdateUI seeded from the file, or "0", unless the user changed
            // it.
            base.UpdateTraceSetting("ServiceHostTrace", configControl.GetData("ServiceHostTrace"));
            list.Add(configFile);
            // The order matches InitConfigs: service dll, engine dll, service manager exe.
            base.SiteApplication.Configuration = list.ToArray();
        }

        /// <summary>
        /// Returning false here and in CanRemove and SupportsMultiple keeps the tool from changing
        /// the update directory, removing this plugin or adding a second instance.
        /// </summary>
        public override bool CanChangeUpdateDirectory
        {
            get
            {
                return false;
            }
        }

        public override bool CanRemove
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// These defaults supply the application name, installation folder, update folder and
        /// service name.
        /// </summary>
        public override string DefaultApplication
        {
            get
            {
                return "ClientUpdateService";
            }
        }

        public override string DefaultInstallationDirectory
        {
            get
            {
                return "ZenleZa.AutoUpdate.ClientUpdateService";
            }
        }

        public override string DefaultUpdateDirectory
        {
            get
            {
                return "ClientUpdateServiceInstall";
            }
        }

        public override string ServiceName
        {
            get
            {
                return "ZenleZa AutoUpdate Client Service";
            }
        }

        public override bool SupportsMultiple
        {
            get
            {
                return false;
            }
        }
    }
}
