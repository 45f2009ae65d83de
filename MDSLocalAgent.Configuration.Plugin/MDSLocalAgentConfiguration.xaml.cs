using AutoUpdate.Configuration.PlugIn;
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Controls;
using System.Xml;
using System.Windows;

namespace MDSLocalAgent.Configuration.Plugin
{
    /// <summary>
    /// Defines MDSLocalAgent configuration view in the app.
    /// </summary>
    public partial class MDSLocalAgentConfiguration : ConfigControl
    {
        #region Constructors

        /// <summary>
        /// Construts an instance of the MDS Local Agent configuration.
        /// </summary>
        /// <param name="plugIn">The plugin.</param>
        public MDSLocalAgentConfiguration(ApplicationPlugin plugIn)
            : base()
        {
            InitializeComponent();
        }

        #endregion

        /// <summary>
        /// Updates the UI for the MDSLocalAgent.  The configuration parameters found in the
        /// configuration files, are parse and populated in the UI.
        /// </summary>
        /// <param name="plugIn">The plugin.</param>
        public override void UpdateUI(ApplicationPlugin plugIn)
        {
            // Let the base control populate its shared fields before the values from this
            // application's files are applied.
            base.UpdateUI(plugIn);

            SiteApplicationConfiguration config = 
                plugIn.GetApplicationConfig("RENBEBEX.Integration.LocalAgent.ServiceLibrary.dll.config");
            if (config != null)
            {
                // get the date value and add it to the control.
                ConfigFileDate.Value = DateTime.Parse(config.configDate, CultureInfo.InvariantCulture);
            }
            else
            {
                // No stored file yet: the page shows the template's values.
                config = new SiteApplicationConfiguration();
                config.configFileName = "RENBEBEX.Integration.LocalAgent.ServiceLibrary.dll.config";
                config.SetXmlData(plugIn.LoadTemplateConfigFile(config));
            }

            // get the xml document for the config file
            XmlDocument xmlData = config.AsXmlDocument();

            // The config file contains some parameters that are specific for the MDS Local Agent, for example InterfeceID.
            // This is the custom configuration processor, that processes the initData to get the custom parameters to be
            // added to the configuration window UI.
            XmlNode customProcessor = xmlData.SelectSingleNode("//configuration/RENBEBEX.Integration.LocalAgent.ServiceLibrary/serviceConfiguration/processors/add[@name='OutboundMDSProcessing']");
            if (customProcessor != null)
            {
                // get the initData
                string initData = customProcessor.Attributes["initData"].Value;

                // split and get the dictionary
                string[] keyValues = initData.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);

                // add to the UI
                foreach (string kv in keyValues)
                {
                    // Each initData entry has the form key=value, as written by UpdateConfigs with
                    // the interfaceID, batchSize and pollingRate keys.
                    string key = kv.Split(new[] { '=' }, 2)[0];
                    string val = kv.Split(new[] { '=' }, 2)[1];
                    // The key is passed with the case used in the file, for example "interfaceID".
                    SetData(key, val);
                }
            }

            // get local agent trace from service manager config file
            XmlNode traceNode = plugIn.ServiceManagerConfig.AsXmlDocument().SelectSingleNode("//configuration/system.diagnostics/switches/add[@name='LocalAgentTrace']");
            // The trace level lives in the service manager config, not in the local agent config
            // file.
            if (traceNode != null)
            {
                // add a data for the local agent trace from the screen
                SetData("LocalAgentTrace", traceNode.Attributes["value"].Value);
            }
            else
            {
                // With no LocalAgentTrace switch in the service manager config, the trace level
                // shows as 0, the first combo item.
                SetData("LocalAgentTrace", "0");
            }

            // get the values for the serviceConfiguration element
            XmlNode sConfigNode = xmlData.SelectSingleNode("//configuration/RENBEBEX.Integration.LocalAgent.ServiceLibrary/serviceConfiguration");
            if (sConfigNode != null)
            {
                foreach (XmlAttribute at in sConfigNode.Attributes)
                {
                    // Each attribute of serviceConfiguration (testMode, accountID, facilityID,
                    // userName, password and any others) is handed over under its own attribute
                    // name.
                    SetData(at.Name, at.Value);
                }
            }

            // get the url for the service
            XmlNode serviceUrlNode = xmlData.SelectSingleNode("//configuration/system.serviceModel/client/endpoint[@bindingConfiguration='MDSServiceSoap']");
            if (serviceUrlNode != null)
            {
                string url = serviceUrlNode.Attributes["address"].Value;
                SetData("TargetEnvironment", url.ToLower().Replace("mdsservice.asmx", string.Empty));
            }
        }

        /// <summary>
        /// Gets the parent control of the resuable configuration.
        /// </summary>
        /// <value>
        /// The parent control.
        /// </value>
        public override DependencyObject ParentControl
        {
            // The root grid of this view, which holds all of the fields.
            get { return grdMain; }
        }
    }
}
