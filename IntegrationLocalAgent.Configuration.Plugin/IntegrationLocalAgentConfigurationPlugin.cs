/*
 * Builds and checks the XML configuration of a local agent service for one site application, using
 * the values entered in a settings control. UpdateConfigs loads a fresh template and hands the
 * same XmlDocument to three helpers. Each helper reads enable flags and either deletes processor
 * nodes and settings sections or fills their attributes. UpdateConfigs then writes the account
 * attributes and stores the result, plus the cross-walk file when a legacy processor is on, on the
 * SiteApplication. ValidateConfigurations runs matching validators that append one message line
 * each to a shared StringBuilder. InitConfigs seeds both configuration entries when they are
 * absent.
 */
using AutoUpdate.Configuration.PlugIn;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Controls;
using System.Xml;

namespace IntegrationLocalAgent.Configuration.Plugin
{
    /// <summary>
    /// Plugin for the local agent application. It overrides the base ApplicationPlugin hooks for
    /// defaults, config generation, validation and control creation. Every read of user input goes
    /// through the IntegrationLocalAgentConfigurations control, keyed by field name strings that
    /// must match that control's field names exactly.
    /// </summary>
    public sealed class IntegrationLocalAgentConfigurationPlugin : ApplicationPlugin
    {
        #region Constructor(s)

        /// <summary>
        /// Adds no state of its own; the site, site application and config retriever are all held
        /// by the base class.
        /// </summary>
        public IntegrationLocalAgentConfigurationPlugin(Site siteConfig, SiteApplication siteApplication, IGlobalConfigRetriever configRetriever)
            : base(siteConfig, siteApplication, configRetriever)
        {

        }

        #endregion

        #region Interface Implementation
        /// <summary>
        /// Returning true lets more than one instance of this application be configured for a site.
        /// </summary>
        public override bool SupportsMultiple
        {
            get { return true; }
        }

        public override string DefaultApplication
        {
            get
            {
                return "IntegrationLocalAgent";
            }
        }

        public override string DefaultUpdateDirectory
        {
            get
            {
                return "IntegrationLocalAgentInstall";
            }
        }

        public override string DefaultInstallationDirectory
        {
            get
            {
                return "RENBEBEX.Integration.LocalAgent";
            }
        }

        public override string ServiceName
        {
            get
            {
                return "ZenleZa HL7 LocalAgent";
            }
        }

        /// <summary>
        /// Returning false keeps the update directory fixed at DefaultUpdateDirectory.
        /// </summary>
        public override bool CanChangeUpdateDirectory
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Regenerates the stored configuration from the control's current values. It starts from
        /// the template, lets the three Configure helpers prune or fill the document, then sets the
        /// service-level attributes. Finally it replaces SiteApplication.Configuration with the
        /// main config, plus the cross-walk config when needed.
        /// </summary>
        public override void UpdateConfigs()
        {
            List<SiteApplicationConfiguration> lstConfigs = new List<SiteApplicationConfiguration>();
            IntegrationLocalAgentConfigurations configControl = this.ConfigControl as IntegrationLocalAgentConfigurations;
            // The main config is looked up by file name and then overwritten with the template
            // XML. Each save therefore starts from the full template, including every processor
            // node. Without this reset, nodes removed on an earlier save would be missing, and the
            // helpers' SelectSingleNode calls would return null when a processor is switched back
            // on.
            SiteApplicationConfiguration mainConfig = base.GetApplicationConfig("RENBEBEX.Integration.LocalAgent.ServiceLibrary.dll.config");
            mainConfig.SetXmlData(base.LoadTemplateConfigFile(mainConfig));
            XmlDocument doc = mainConfig.AsXmlDocument();
            XmlNode node = doc.SelectSingleNode("//configuration/RENBEBEX.Integration.LocalAgent.ServiceLibrary/serviceConfiguration");

            // bool.Parse accepts only "True" or "False", in any case, with optional surrounding
            // whitespace. Any other value stored under these keys, including null or empty, throws
            // before anything is written.
            bool outboundADTEnabled = bool.Parse(configControl.GetData("OutboundADTProcessorEnabled"));
            bool passthroughMLLPEnabled = bool.Parse(configControl.GetData("PassthroughMLLPADTProcessorEnabled"));
            bool passthroughFileSystemEnabled = bool.Parse(configControl.GetData("PassthroughFileSystemADTProcessorEnabled"));
            bool passthroughWebServiceEnabled = bool.Parse(configControl.GetData("PassthroughWebServiceADTProcessorEnabled"));
            bool legacyMLLPEnabled = bool.Parse(configControl.GetData("LegacyMLLPADTProcessorEnabled"));
            bool legacyFileSystemEnabled = bool.Parse(configControl.GetData("LegacyFileSystemADTProcessorEnabled"));

            ConfigureOutboundADTProcessor(configControl, doc);
            ConfigureLegacyProcessors(configControl, doc);
            ConfigurePassthroughProcessors(configControl, doc);

            // Re-selects serviceConfiguration by the same path after the helpers have edited the
            // document. The template must contain the testMode, accountID, facilityID, userName
            // and password attributes. A missing attribute makes the indexer return null and the
            // Value assignment throw.
            node = doc.SelectSingleNode("//configuration/RENBEBEX.Integration.LocalAgent.ServiceLibrary/serviceConfiguration");
            node.Attributes["testMode"].Value = configControl.GetData("TestMode");
            node.Attributes["accountID"].Value = configControl.GetData("AccountID");
            node.Attributes["facilityID"].Value = configControl.GetData("FacilityID");
            node.Attributes["userName"].Value = configControl.GetData("UserName");
            node.Attributes["password"].Value = configControl.GetData("Password");

            // Writes the edited document back into the config object. The earlier SetXmlData only
            // held the untouched template.
            mainConfig.SetXmlData(doc);
            // Trace level is handed to the base class under the LocalAgentTrace name, separately
            // from the XML document.
            base.UpdateTraceSetting("LocalAgentTrace", configControl.GetData("LocalAgentTrace"));

            lstConfigs.Add(mainConfig);

            // The cross-walk config is included only when a legacy processor is enabled. Otherwise
            // the saved configuration array holds the main config alone, even though InitConfigs
            // seeds both.
            if (legacyMLLPEnabled || legacyFileSystemEnabled)
                lstConfigs.Add(base.GetApplicationConfig("CodeCrossWalk.xml"));
            
            // The dates are compared only through their ToDateString forms. If the control's
            // FileDate gives a different result, it replaces the config date. When the two match,
            // the base UpdateConfigDateIfNeeded decides whether to change it.
            if (configControl.FileDate.ToDateString() != mainConfig.configDate.ToDateString())
                mainConfig.configDate = configControl.FileDate;
            else
                mainConfig.UpdateConfigDateIfNeeded();

            // Replaces the whole configuration array, so any other entry previously on the
            // SiteApplication is dropped.
            base.SiteApplication.Configuration = lstConfigs.ToArray();
        }

        /// <summary>
        /// Collects every problem rather than stopping at the first. Each validator appends lines
        /// of the form "application: message" followed by CRLF. The method returns the joined text,
        /// or null when nothing was appended.
        /// </summary>
        public override string ValidateConfigurations()
        {
            IntegrationLocalAgentConfigurations configControl = this.ConfigControl as IntegrationLocalAgentConfigurations;
            StringBuilder sb = new StringBuilder();

            // The per-interface validators run before the "at least one interface" check. With
            // everything disabled they add nothing, so that check yields the only message.
            ValidateOutboundADTConfig(configControl, sb);
            ValidateLegacy(configControl, sb);
            ValidatePassthrough(configControl, sb);

            bool legacyMLLPEnabled = bool.Parse(configControl.GetData("LegacyMLLPADTProcessorEnabled"));
            bool legacyFSEnabled = bool.Parse(configControl.GetData("LegacyFileSystemADTProcessorEnabled"));
            bool passthroughMLLPEnabled = bool.Parse(configControl.GetData("PassthroughMLLPADTProcessorEnabled"));
            bool passthroughFSEnabled = bool.Parse(configControl.GetData("PassthroughFileSystemADTProcessorEnabled"));
            bool passthroughWSEnabled = bool.Parse(configControl.GetData("PassthroughWebServiceADTProcessorEnabled"));
            bool outboundADTEnabled = bool.Parse(configControl.GetData("OutboundADTProcessorEnabled"));

            // Example: with all six flags false, the single "at least one interface type is
            // required" line is added and the system user fields are not checked. With any one
            // flag true, the system user fields are checked instead.
            if (!legacyMLLPEnabled && !legacyFSEnabled && !passthroughMLLPEnabled &&
                !passthroughFSEnabled && !passthroughWSEnabled && !outboundADTEnabled)
            {
                sb.AppendFormat("{0}: at least one interface type is required.\r\n", this.Application);
            }
            else
                ValidateSystemUserConfig(configControl, sb);

            // An empty builder means every check passed; null is the success signal here, not an
            // empty string.
            if (sb.Length > 0)
                return sb.ToString();
            return null;
        }

        #endregion

        #region Private Functions

        /// <summary>
        /// Either removes the outbound processor node and its application settings section, or
        /// fills the processor's initData and the notification service URL. The decision rests on
        /// the OutboundADTProcessorEnabled flag.
        /// </summary>
        private void ConfigureOutboundADTProcessor(IntegrationLocalAgentConfigurations configControl, XmlDocument doc)
        {
            bool outboundADTEnabled = bool.Parse(configControl.GetData("OutboundADTProcessorEnabled"));
            XmlAttribute initData;
            XmlNode node = doc.SelectSingleNode("//configuration/RENBEBEX.Integration.LocalAgent.ServiceLibrary/serviceConfiguration/processors/add[@name='OutboundADTProcessor']");

            // The polling rate is parsed before the enabled check, so a non-numeric value throws
            // even when outbound processing is disabled. The entered number is scaled by 1000; for
            // example, 30 becomes 30000.
            int pollingRate = int.Parse(configControl.GetData("OutboundADTProcessorPollingRate"));
            pollingRate *= 1000;

            // Disabling removes the add element from its processors parent, so the generated file
            // has no entry for this processor at all.
            if (!outboundADTEnabled)
                node.ParentNode.RemoveChild(node);
            else
            {
                initData = node.Attributes["initData"];
                initData.Value = string.Format("interfaceID={0};Endpoint={1};useMLLP=true;pollingRate={2};expectACK={3};ACKTimeout={4}",
                                    configControl.GetData("OutboundADTProcessorInterfaceID"),
                                    string.Format("{0}:{1}", configControl.GetData("OutboundADTProcessorEndpointIP"), configControl.GetData("OutboundADTProcessorEndpointPort")),
                                    pollingRate,
                                    configControl.GetData("OutboundADTProcessorExpectACK"),
                                    configControl.GetData("OutboundADTProcessorACKTimeout"));
            }

            // This settings section belongs only to the outbound processor, so it is dropped with
            // it.
            node = doc.SelectSingleNode("//configuration/applicationSettings/RENBEBEX.Integration.ResidentMgmt.Out.Properties.Settings");

            if (!outboundADTEnabled)
                node.ParentNode.RemoveChild(node);
            else
            {
                node = doc.SelectSingleNode("//configuration/applicationSettings/RENBEBEX.Integration.ResidentMgmt.Out.Properties.Settings/setting[@name='RENBEBEX_Integration_ResidentMgmt_Out_LocalAgents_BizTalk_ResidentNotificationService']/value");
                // The target environment is prefixed by plain concatenation with no separator
                // added. The entered value must therefore end with whatever separator the service
                // file name needs to follow.
                node.InnerText = configControl.GetData("OutboundADTProcessorTargetEnvironment") + "residentnotificationservice.asmx";
            }

        }

        /// <summary>
        /// Handles the three passthrough processors, MLLP, file system and web service, each on its
        /// own flag. It then handles two sections they share: the passthrough application settings
        /// and the routing configuration. Those shared sections are kept when any one of the three
        /// is enabled.
        /// </summary>
        private void ConfigurePassthroughProcessors(IntegrationLocalAgentConfigurations configControl, XmlDocument doc)
        {
            bool passthroughMLLPEnabled = bool.Parse(configControl.GetData("PassthroughMLLPADTProcessorEnabled"));
            bool passthroughFileSystemEnabled = bool.Parse(configControl.GetData("PassthroughFileSystemADTProcessorEnabled"));
            bool passthroughWebServiceEnabled = bool.Parse(configControl.GetData("PassthroughWebServiceADTProcessorEnabled"));
            StringBuilder sb;
            XmlAttribute initData;
            XmlNode node = doc.SelectSingleNode("//configuration/RENBEBEX.Integration.LocalAgent.ServiceLibrary/serviceConfiguration/processors/add[@name='PassthroughMLLPADTProcessor']");
            if (!passthroughMLLPEnabled)
                node.ParentNode.RemoveChild(node);
            else
            {
                #region processorNode
                sb = new StringBuilder();
                // Builds a comma-separated list from the Tag of every selected message type item.
                // The same ListBox selection feeds all three passthrough processors, so they
                // always get the same supported types.
                foreach (ListBoxItem item in configControl.PassthroughSupportedMessageTypes.SelectedItems)
                {
                    sb.Append(item.Tag.ToString());
                    sb.Append(",");
                }

                // Drops the trailing comma. For tags A and B, "A,B," becomes "A,B"; with nothing
                // selected the builder stays empty and supportedMessageTypes is written blank.
                if (sb.Length > 0)
                    sb.Remove(sb.Length - 1, 1);

                // The timeout is scaled by 1000, like the other timing values; an entry of 15 is
                // written as 15000.
                int timeOut = int.Parse(configControl.GetData("PassthroughMLLPADTProcessorTimeOut"));
                timeOut *= 1000;

                initData = node.Attributes["initData"];
                // Port, send-responses, unsupported-message response, log-files and remove-date
                // values are copied as entered. Only the timeout is transformed.
                initData.Value = string.Format("port={0};timeout={1};sendResponses={2};unsupportedMessageResponse={3};LogFiles={4};removeMessageDate={5};supportedMessageTypes={6}",
                                                configControl.GetData("PassthroughMLLPADTProcessorPort"),
                                                timeOut,
                                                configControl.GetData("PassthroughSendResponses"),
                                                configControl.GetData("PassthroughUnsupportedMessageResponse"),
                                                configControl.GetData("PassthroughLogFiles"),
                                                configControl.GetData("PassthroughRemoveMessageDate"),
                                                sb.ToString());
                #endregion
            }

            // The file system processor gets its own fresh builder, because the previous builder's
            // content belongs to the MLLP branch.
            node = doc.SelectSingleNode("//configuration/RENBEBEX.Integration.LocalAgent.ServiceLibrary/serviceConfiguration/processors/add[@name='PassthroughFileSystemADTProcessor']");
            if (!passthroughFileSystemEnabled)
                node.ParentNode.RemoveChild(node);
            else
            {
                #region processorNode
                sb = new StringBuilder();
                foreach (ListBoxItem item in configControl.PassthroughSupportedMessageTypes.SelectedItems)
                {
                    sb.Append(item.Tag.ToString());
                    sb.Append(",");
                }

                if (sb.Length > 0)
                    sb.Remove(sb.Length - 1, 1);

                // Parsed only inside the enabled branch, so a blank value is harmless while this
                // processor is off. The value is scaled by 1000 where it is formatted.
                int pollingFrequency = int.Parse(configControl.GetData("PassthroughFileSystemADTProcessorPollingFrequency"));

                initData = node.Attributes["initData"];
                initData.Value = string.Format("pollingFrequency={0};messagePath={1};responsePath={2};sendResponses={3};LogFiles={4};unsupportedMessageResponse={5};removeMessageDate={6};supportedMessageTypes={7}",
                                                pollingFrequency * 1000,
                                                configControl.GetData("PassthroughFileSystemADTProcessorMessagePath"),
                                                configControl.GetData("PassthroughFileSystemADTProcessorResponsePath"),
                                                configControl.GetData("PassthroughSendResponses"),
                                                configControl.GetData("PassthroughLogFiles"),
                                                configControl.GetData("PassthroughUnsupportedMessageResponse"),
                                                configControl.GetData("PassthroughRemoveMessageDate"),
                                                sb.ToString());
                #endregion
            }

            // Disabling the web service processor also removes the whole system.serviceModel
            // section. That section holds the client endpoint used only by this processor.
            node = doc.SelectSingleNode("//configuration/RENBEBEX.Integration.LocalAgent.ServiceLibrary/serviceConfiguration/processors/add[@name='PassthroughWebServiceADTProcessor']");
            if (!passthroughWebServiceEnabled)
            {
                node.ParentNode.RemoveChild(node);
                node = doc.SelectSingleNode("//configuration/system.serviceModel");
                node.ParentNode.RemoveChild(node);
            }
            else
            {
                #region processorNode
                sb = new StringBuilder();
                foreach (ListBoxItem item in configControl.PassthroughSupportedMessageTypes.SelectedItems)
                {
                    sb.Append(item.Tag.ToString());
                    sb.Append(",");
                }

                if (sb.Length > 0)
                    sb.Remove(sb.Length - 1, 1);

                // As with the file system processor, the frequency is multiplied by 1000 inside
                // the format call. Vendor, facility and multi-company values are then appended as
                // entered.
                int pollingFrequency = int.Parse(configControl.GetData("PassthroughWebServiceADTProcessorPollingFrequency"));

                initData = node.Attributes["initData"];
                initData.Value = string.Format("pollingFrequency={0};sendResponses={1};unsupportedMessageResponse={2};LogFiles={3};removeMessageDate={4};supportedMessageTypes={5};vendor={6};facility={7};multiCompanyId={8}",
                                                pollingFrequency * 1000,
                                                configControl.GetData("PassthroughSendResponses"),
                                                configControl.GetData("PassthroughUnsupportedMessageResponse"),
                                                configControl.GetData("PassthroughLogFiles"),
                                                configControl.GetData("PassthroughRemoveMessageDate"),
                                                sb.ToString(),
                                                configControl.GetData("PassthroughWebServiceADTProcessorVendor"),
                                                configControl.GetData("PassthroughWebServiceADTProcessorFacility"),
                                                configControl.GetData("PassthroughWebServiceADTProcessorMultiCompanyID"));
                #endregion

                // Sets the address of the client endpoint whose binding is basicHttpBinding. The
                // template must contain such an endpoint under system.serviceModel/client.
                node = doc.SelectSingleNode("//configuration/system.serviceModel/client/endpoint[@binding='basicHttpBinding']");
                node.Attributes["address"].Value = configControl.GetData("PassthroughWebServiceADTEndPointURL");
            }

            node = doc.SelectSingleNode("//configuration/applicationSettings/RENBEBEX.Integration.HL7.PassthroughAdapter.Properties.Settings");

            // The shared passthrough settings section survives when at least one of the three
            // passthrough processors is on. It is removed only when all three are off.
            if (!passthroughFileSystemEnabled && !passthroughMLLPEnabled && !passthroughWebServiceEnabled)
                node.ParentNode.RemoveChild(node);
            else
            {
                node = doc.SelectSingleNode("//configuration/applicationSettings/RENBEBEX.Integration.HL7.PassthroughAdapter.Properties.Settings/setting[@name='RENBEBEX_Integration_HL7_PassthroughAdapter_BizTalkInboundService_InboundADTBizTalkWebService']/value");
                // Same concatenation rule as the outbound URL: the target environment value is
                // followed directly by the service file name.
                node.InnerText = configControl.GetData("PassthroughTargetEnvironment") + "inboundadtwebservice.asmx";
            }

            // The routing section follows the same rule as the settings above: it is removed only
            // when all three passthrough processors are disabled.
            node = doc.SelectSingleNode("//configuration/RENBEBEX.Integration.HL7.Routing");

            if (!passthroughFileSystemEnabled && !passthroughMLLPEnabled && !passthroughWebServiceEnabled)
                node.ParentNode.RemoveChild(node);
            else
            {
                node = doc.SelectSingleNode("//configuration/RENBEBEX.Integration.HL7.Routing/messageRoutingConfiguration");
                // The default routing values go into attributes of messageRoutingConfiguration.
                // They apply to messages that no rule in routingRules matches by name.
                node.Attributes["defaultAccountID"].Value = configControl.GetData("PassthroughdefaultAccountID");
                node.Attributes["defaultVendorInterfaceID"].Value = configControl.GetData("PassthroughdefaultVendorInterfaceID");
                node.Attributes["defaultUserName"].Value = configControl.GetData("PassthroughdefaultUserName");
                node.Attributes["defaultPassword"].Value = configControl.GetData("PassthroughdefaultPassword");
                node.Attributes["defaultInterfaceType"].Value = configControl.GetData("PassthroughdefaultInterfaceType");

                node = doc.SelectSingleNode("//configuration/RENBEBEX.Integration.HL7.Routing/messageRoutingConfiguration/routingRules");
                // XmlNode.RemoveAll clears every child and every attribute of routingRules. The
                // template's rules are discarded and replaced entirely by the rules in the list
                // view.
                node.RemoveAll();

                // Each list view item carries its rule as a string in Tag. One add element is
                // emitted per item, in list order, with duplicates included; duplicates are
                // reported only by ValidatePassthrough.
                foreach (ListViewItem item in configControl.lvwRoutingRules.Items)
                {
                    string routingRule = item.Tag.ToString();
                    XmlNode routingNode = doc.CreateElement("add");
                    XmlAttribute attribute = doc.CreateAttribute("name");
                    // Each attribute's value is looked up with GetNamedValue under the same name
                    // as the attribute being created. The eight attributes therefore mirror the
                    // keys stored in the rule string.
                    attribute.Value = routingRule.GetNamedValue(attribute.Name);
                    routingNode.Attributes.Append(attribute);

                    attribute = doc.CreateAttribute("MSH3");
                    attribute.Value = routingRule.GetNamedValue(attribute.Name);
                    routingNode.Attributes.Append(attribute);

                    attribute = doc.CreateAttribute("MSH6");
                    attribute.Value = routingRule.GetNamedValue(attribute.Name);
                    routingNode.Attributes.Append(attribute);

                    attribute = doc.CreateAttribute("accountID");
                    attribute.Value = routingRule.GetNamedValue(attribute.Name);
                    routingNode.Attributes.Append(attribute);

                    attribute = doc.CreateAttribute("vendorInterfaceID");
                    attribute.Value = routingRule.GetNamedValue(attribute.Name);
                    routingNode.Attributes.Append(attribute);

                    attribute = doc.CreateAttribute("userName");
                    attribute.Value = routingRule.GetNamedValue(attribute.Name);
                    routingNode.Attributes.Append(attribute);

                    attribute = doc.CreateAttribute("password");
                    attribute.Value = routingRule.GetNamedValue(attribute.Name);
                    routingNode.Attributes.Append(attribute);

                    attribute = doc.CreateAttribute("interfaceType");
                    attribute.Value = routingRule.GetNamedValue(attribute.Name);
                    routingNode.Attributes.Append(attribute);

                    node.AppendChild(routingNode);
                }

            }
        }

        /// <summary>
        /// Handles the legacy MLLP and file system processors. It also handles the two sections
        /// they share, messageConfiguration and the legacy application settings, which are kept
        /// when either processor is enabled. When a new cross-walk file has been chosen, it loads
        /// that file's text into the CodeCrossWalk.xml config.
        /// </summary>
        private void ConfigureLegacyProcessors(IntegrationLocalAgentConfigurations configControl, XmlDocument doc)
        {
            bool legacyMLLPEnabled = bool.Parse(configControl.GetData("LegacyMLLPADTProcessorEnabled"));
            bool legacyFileSystemEnabled = bool.Parse(configControl.GetData("LegacyFileSystemADTProcessorEnabled"));
            XmlNode node = doc.SelectSingleNode("//configuration/RENBEBEX.Integration.LocalAgent.ServiceLibrary/serviceConfiguration/processors/add[@name='LegacyMLLPADTProcessor']");

            if (!legacyMLLPEnabled)
                node.ParentNode.RemoveChild(node);
            else
            {
                #region processorNode
                // Unlike the outbound polling rate, this value is parsed only when the processor
                // is enabled.
                int timeOut = int.Parse(configControl.GetData("LegacyMLLPADTProcessorTimeOut"));

                XmlAttribute initData = node.Attributes["initData"];
                // Example: port 2575, timeout 20, send responses true and response text R give
                // "port=2575;timeout=20000;sendResponses=true;unsupportedMessageResponse=R".
                initData.Value = string.Format("port={0};timeout={1};sendResponses={2};unsupportedMessageResponse={3}",
                                                    configControl.GetData("LegacyMLLPADTProcessorPort"),
                                                    timeOut * 1000,
                                                    configControl.GetData("LegacySendResponses"),
                                                    configControl.GetData("LegacyMLLPADTProcessorUnsupportedMessageResponse"));
                #endregion

                // The text box shows this fixed label when the stored cross-walk data is being
                // kept. Any other text is treated as a file path to load.
                if (configControl.LegacyCodeCrossWalkFile.Text != "[Existing Data (Double Click To View)]")
                {
                    SiteApplicationConfiguration config = base.GetApplicationConfig("CodeCrossWalk.xml");
                    config.configDate = configControl.FileDate;
                    // Reads the whole file as text into the config's Value and stamps it with the
                    // control's FileDate. A path that does not exist makes StreamReader throw,
                    // which aborts the save.
                    using (StreamReader sr = new StreamReader(configControl.LegacyCodeCrossWalkFile.Text))
                    {
                        config.Value = sr.ReadToEnd();
                        sr.Close();
                    }
                }
            }

            // The file system branch repeats the cross-walk load. When both legacy processors are
            // enabled, the file is read twice and the second read overwrites the first with the
            // same content.
            node = doc.SelectSingleNode("//configuration/RENBEBEX.Integration.LocalAgent.ServiceLibrary/serviceConfiguration/processors/add[@name='LegacyFileSystemADTProcessor']");

            if (!legacyFileSystemEnabled)
                node.ParentNode.RemoveChild(node);
            else
            {
                #region processorNode
                // Frequency is scaled by 1000, so 60 becomes 60000.
                int pollingFrequency = int.Parse(configControl.GetData("LegacyFileSystemADTProcessorPollingFrequency"));

                XmlAttribute initData = node.Attributes["initData"];
                initData.Value = string.Format("pollingFrequency={0};messagePath={1};responsePath={2};sendResponses={3}",
                                                    pollingFrequency * 1000,
                                                    configControl.GetData("LegacyFileSystemADTProcessorMessagePath"),
                                                    configControl.GetData("LegacyFileSystemADTProcessorResponsePath"),
                                                    configControl.GetData("LegacySendResponses"));
                #endregion

                if (configControl.LegacyCodeCrossWalkFile.Text != "[Existing Data (Double Click To View)]")
                {
                    SiteApplicationConfiguration config = base.GetApplicationConfig("CodeCrossWalk.xml");
                    config.configDate = configControl.FileDate;
                    using (StreamReader sr = new StreamReader(configControl.LegacyCodeCrossWalkFile.Text))
                    {
                        config.Value = sr.ReadToEnd();
                        sr.Close();
                    }
                }
            }

            // The message configuration section is used only by the legacy processors. It is
            // removed only when both are disabled.
            node = doc.SelectSingleNode("//configuration/RENBEBEX.Integration.LocalAgent.ServiceLibrary/messageConfiguration");

            if (!legacyFileSystemEnabled && !legacyMLLPEnabled)
                node.ParentNode.RemoveChild(node);
            else
            {
                #region messageNode
                node = doc.SelectSingleNode("//configuration/RENBEBEX.Integration.LocalAgent.ServiceLibrary/messageConfiguration/messages/add[@name='ADTMessage']");
                // An insurance field, when given, carries its own trailing semicolon. When blank
                // it contributes nothing, so the format string needs no separator at that spot.
                string insurance = configControl.GetData("LegacyinsuranceIDField");

                if (!string.IsNullOrEmpty(insurance))
                    insurance = string.Format("insuranceIDField={0};", insurance);
                else
                    insurance = string.Empty;

                // The preferred identifier part is built the other way round, with a leading
                // semicolon. It can therefore sit at the very end of the string without leaving a
                // trailing separator.
                string preferred = configControl.GetData("LegacypreferredIdentifierType");

                if (!string.IsNullOrEmpty(preferred))
                    preferred = string.Format(";preferredIdentifierType={0}", preferred);
                else
                    preferred = string.Empty;

                XmlAttribute initData = node.Attributes["initData"];

                // Example: with insurance field IN1 and no preferred type, the middle reads
                // "admitTimeFromEVN=x;insuranceIDField=IN1;unitToFacilityMap=..." and the string
                // ends at usePolicySuffix's value. With a preferred type P it ends with
                // ";preferredIdentifierType=P".
                initData.Value = string.Format("sendAttending={0};admitTimeFromEVN={1};{2}unitToFacilityMap={3};excludeSelfContact={4};excludeExpiredInsurance={5};usePolicySuffix={6}{7}",
                                                configControl.GetData("LegacysendAttending"),
                                                configControl.GetData("LegacyadmitTimeFromEVN"),
                                                insurance,
                                                configControl.GetData("LegacyunitToFacilityMap"),
                                                configControl.GetData("LegacyexcludeSelfContact"),
                                                configControl.GetData("LegacyexcludeExpiredInsurance"),
                                                configControl.GetData("LegacyusePolicySuffix"),
                                                preferred);
                #endregion

            }

            // This settings section is needed only by the legacy processors and is removed when
            // both are off.
            node = doc.SelectSingleNode("//configuration/applicationSettings/RENBEBEX.Integration.HL7.Properties.Settings");

            if (!legacyFileSystemEnabled && !legacyMLLPEnabled)
                node.ParentNode.RemoveChild(node);
            else
            {
                node = doc.SelectSingleNode("//configuration/applicationSettings/RENBEBEX.Integration.HL7.Properties.Settings/setting[@name='RENBEBEX_Integration_HL7_Messaging_BizTalk32_ResidentUpdateService']/value");
                // The legacy target environment is concatenated directly with the service file
                // name, like the other service URLs.
                node.InnerText = configControl.GetData("LegacyTargetEnvironment") + "ResidentUpdateService.asmx";
            }


        }

        /// <summary>
        /// Reports every required control in the system user grid whose value is null or empty. The
        /// field label supplied by the control is used in each message. ValidateConfigurations
        /// calls this only when at least one interface is enabled.
        /// </summary>
        private void ValidateSystemUserConfig(IntegrationLocalAgentConfigurations configControl, StringBuilder sb)
        {
            List<Control> inputs = configControl.GetRequiredControls(configControl.grdSystemUserInformation);
            foreach (Control ctrl in inputs)
            {
                if (string.IsNullOrEmpty(this.ConfigControl.GetData(ctrl.Name)))
                {
                    sb.AppendFormat("{0}: {1} is required.\r\n", this.Application, this.ConfigControl.GetFieldLabel(ctrl.Name));
                }
            }
        }

        /// <summary>
        /// Runs only when outbound processing is enabled. It adds a line for each empty required
        /// field, one for an interface ID that is not a GUID, and one for an endpoint IP that fails
        /// the pattern.
        /// </summary>
        private void ValidateOutboundADTConfig(IntegrationLocalAgentConfigurations configControl, StringBuilder sb)
        {
            bool outboundADTEnabled = bool.Parse(configControl.GetData("OutboundADTProcessorEnabled"));

            if (outboundADTEnabled)
            {
                List<Control> inputs = configControl.GetRequiredControls(configControl.grdOutboundADTProcessor);
                foreach (Control ctrl in inputs)
                {
                    if (string.IsNullOrEmpty(this.ConfigControl.GetData(ctrl.Name)))
                    {
                        sb.AppendFormat("{0}: {1} is required.\r\n", this.Application, this.ConfigControl.GetFieldLabel(ctrl.Name));
                    }
                }

                Guid temp;
                // Guid.TryParse also fails on an empty value, so a blank interface ID can produce
                // both a "required" line and a "not a valid GUID" line.
                if (!Guid.TryParse(this.ConfigControl.GetData("OutboundADTProcessorInterfaceID"), out temp))
                    sb.AppendFormat("{0}: {1} is not a valid GUID.\r\n", this.Application, this.ConfigControl.GetFieldLabel("OutboundADTProcessorInterfaceID"));

                string IPpattern = @"^([1-9]|[1-9][0-9]|1[0-9][0-9]|2[0-4][0-9]|25[0-5])(\.([0-9]|[1-9][0-9]|1[0-9][0-9]|2[0-4][0-9]|25[0-5])){3}$";
                Regex ipRegex = new Regex(IPpattern);

                string ip = this.ConfigControl.GetData("OutboundADTProcessorEndpointIP");

                // An empty IP skips the pattern check; if the field is required, the
                // required-field loop above has already reported it.
                if (!string.IsNullOrEmpty(ip))
                {
                    if (!ipRegex.IsMatch(ip))
                    {
                        sb.AppendFormat("{0}: {1} is not a valid IP Address.\r\n", this.Application, this.ConfigControl.GetFieldLabel("OutboundADTProcessorEndpointIP"));
                    }
                }
            }
        }

        /// <summary>
        /// Checks the required controls of each enabled legacy processor's grid. The shared legacy
        /// grid is checked once when either processor is enabled, so its fields are never reported
        /// twice.
        /// </summary>
        private void ValidateLegacy(IntegrationLocalAgentConfigurations configControl, StringBuilder sb)
        {
            bool legacyMLLPEnabled = bool.Parse(configControl.GetData("LegacyMLLPADTProcessorEnabled"));
            bool legacyFileSystemEnabled = bool.Parse(configControl.GetData("LegacyFileSystemADTProcessorEnabled"));

            if (legacyFileSystemEnabled)
            {
                List<Control> inputs = configControl.GetRequiredControls(configControl.grdLegacyFileSystem);
                foreach (Control ctrl in inputs)
                {
                    if (string.IsNullOrEmpty(this.ConfigControl.GetData(ctrl.Name)))
                    {
                        sb.AppendFormat("{0}: {1} is required.\r\n", this.Application, this.ConfigControl.GetFieldLabel(ctrl.Name));
                    }
                }
            }

            if (legacyMLLPEnabled)
            {
                List<Control> inputs = configControl.GetRequiredControls(configControl.grdLegacyMLLP);
                foreach (Control ctrl in inputs)
                {
                    if (string.IsNullOrEmpty(this.ConfigControl.GetData(ctrl.Name)))
                    {
                        sb.AppendFormat("{0}: {1} is required.\r\n", this.Application, this.ConfigControl.GetFieldLabel(ctrl.Name));
                    }
                }
            }

            // Shared fields are checked once even when both processors are on.
            if (legacyFileSystemEnabled || legacyMLLPEnabled)
            {
                List<Control> inputs = configControl.GetRequiredControls(configControl.grdLegacyShared);
                foreach (Control ctrl in inputs)
                {
                    if (string.IsNullOrEmpty(this.ConfigControl.GetData(ctrl.Name)))
                    {
                        sb.AppendFormat("{0}: {1} is required.\r\n", this.Application, this.ConfigControl.GetFieldLabel(ctrl.Name));
                    }
                }
            }
        }

        /// <summary>
        /// Checks the required fields of each enabled passthrough processor and of the shared grid.
        /// When any of them is enabled, it also checks the routing rules and the default vendor
        /// interface ID.
        /// </summary>
        private void ValidatePassthrough(IntegrationLocalAgentConfigurations configControl, StringBuilder sb)
        {
            bool passthroughMLLPEnabled = bool.Parse(configControl.GetData("PassthroughMLLPADTProcessorEnabled"));
            bool passthroughFileSystemEnabled = bool.Parse(configControl.GetData("PassthroughFileSystemADTProcessorEnabled"));
            bool passthroughWebServiceEnabled = bool.Parse(configControl.GetData("PassthroughWebServiceADTProcessorEnabled"));

            if (passthroughFileSystemEnabled)
            {
                List<Control> inputs = configControl.GetRequiredControls(configControl.grdPassthroughFileSystem);
                foreach (Control ctrl in inputs)
                {
                    if (string.IsNullOrEmpty(this.ConfigControl.GetData(ctrl.Name)))
                    {
                        sb.AppendFormat("{0}: {1} is required.\r\n", this.Application, this.ConfigControl.GetFieldLabel(ctrl.Name));
                    }
                }
            }

            if (passthroughMLLPEnabled)
            {
                List<Control> inputs = configControl.GetRequiredControls(configControl.grdPassthroughMLLP);
                foreach (Control ctrl in inputs)
                {
                    if (string.IsNullOrEmpty(this.ConfigControl.GetData(ctrl.Name)))
                    {
                        sb.AppendFormat("{0}: {1} is required.\r\n", this.Application, this.ConfigControl.GetFieldLabel(ctrl.Name));
                    }
                }
            }

            if (passthroughWebServiceEnabled)
            {
                List<Control> inputs = configControl.GetRequiredControls(configControl.grdPassthroughWebService);
                foreach (Control ctrl in inputs)
                {
                    if (string.IsNullOrEmpty(this.ConfigControl.GetData(ctrl.Name)))
                    {
                        sb.AppendFormat("{0}: {1} is required.\r\n", this.Application, this.ConfigControl.GetFieldLabel(ctrl.Name));
                    }
                }
            }

            // Everything below applies once any passthrough processor is on, matching the
            // condition under which the routing section is kept.
            if (passthroughMLLPEnabled || passthroughFileSystemEnabled || passthroughWebServiceEnabled)
            {
                List<Control> inputs = configControl.GetRequiredControls(configControl.grdPassthroughShared);
                foreach (Control ctrl in inputs)
                {
                    if (string.IsNullOrEmpty(this.ConfigControl.GetData(ctrl.Name)))
                    {
                        sb.AppendFormat("{0}: {1} is required.\r\n", this.Application, this.ConfigControl.GetFieldLabel(ctrl.Name));
                    }
                }

                // At least one routing rule is required; an empty list gets a single message and
                // skips the duplicate checks.
                if (configControl.lvwRoutingRules.Items.Count == 0)
                {
                    sb.AppendFormat("{0}: At least one routing rule is required.\r\n", this.Application);
                }
                else
                {
                    // Two running lists track rule names and MSH3_MSH6 keys already seen, so each
                    // rule is compared only with the rules before it.
                    List<string> names = new List<string>();
                    List<string> interfaceNames = new List<string>();
                    foreach (ListViewItem item in configControl.lvwRoutingRules.Items)
                    {
                        string routingRule = item.Tag.ToString();

                        // The first occurrence of a name is never reported; each later repeat adds
                        // one line. Three rules named X produce two duplicate messages.
                        if (names.Contains(routingRule.GetNamedValue("Name")))
                            sb.AppendFormat("{0}: Duplicate Routing Rule with Name: {1}\r\n", this.Application, routingRule.GetNamedValue("Name"));

                        // The interface key joins MSH3 and MSH6 with an underscore. Rules with
                        // MSH3 LAB and MSH6 FAC both map to "LAB_FAC" and the second is reported.
                        string interfaceName = routingRule.GetNamedValue("MSH3") + "_" + routingRule.GetNamedValue("MSH6");

                        if (interfaceNames.Contains(interfaceName))
                            sb.AppendFormat("{0}: Duplicate Routing Rule with MSH3: {1} and MSH6: {2}\r\n", this.Application, routingRule.GetNamedValue("MSH3"), routingRule.GetNamedValue("MSH6"));

                        // Values are added after the checks, so a rule is never flagged against
                        // itself.
                        names.Add(routingRule.GetNamedValue("Name"));
                        interfaceNames.Add(interfaceName);
                    }
                }

                Guid temp;
                // The default vendor interface ID must parse as a GUID whenever passthrough is
                // enabled, even if every message is routed by explicit rules.
                if (!Guid.TryParse(this.ConfigControl.GetData("PassthroughDefaultVendorInterfaceID"), out temp))
                    sb.AppendFormat("{0}: {1} is not a valid GUID.\r\n", this.Application, this.ConfigControl.GetFieldLabel("PassthroughDefaultVendorInterfaceID"));
            }


        }

        /// <summary>
        /// Supplies the settings control; it receives this plugin so it can reach the plugin's
        /// data.
        /// </summary>
        protected override AutoUpdate.Configuration.PlugIn.ConfigControl CreateConfigControl()
        {
            return new IntegrationLocalAgentConfigurations(this);
        }

        /// <summary>
        /// Ensures the site application always starts with both config entries. Existing entries
        /// are reused as found; missing ones are created with a current timestamp. Only the main
        /// config receives template XML here.
        /// </summary>
        protected override void InitConfigs()
        {
            // Month/day/year with 12-hour time and an AM/PM designator, formatted with the
            // invariant culture so the text does not vary with the machine's regional settings.
            string configDate = DateTime.Now.ToString("MM/dd/yyyy h:mm tt", CultureInfo.InvariantCulture);

            SiteApplicationConfiguration config = base.GetApplicationConfig("RENBEBEX.Integration.LocalAgent.ServiceLibrary.dll.config");
            // A null result means the site has no stored main config yet. The template is loaded
            // only in that case, so a stored config is never overwritten here.
            if (config == null)
            {
                config = new SiteApplicationConfiguration();
                config.configDate = configDate;
                config.configFileName = "RENBEBEX.Integration.LocalAgent.ServiceLibrary.dll.config";
                config.SetXmlData(base.LoadTemplateConfigFile(config));
            }

            // A new cross-walk entry gets a name and date but no content until a file is loaded by
            // ConfigureLegacyProcessors.
            SiteApplicationConfiguration code = base.GetApplicationConfig("CodeCrossWalk.xml");
            if (code == null)
            {
                code = new SiteApplicationConfiguration();
                code.configDate = configDate;
                code.configFileName = "CodeCrossWalk.xml";
            }

            // Main config first, cross-walk second. UpdateConfigs later rebuilds this array and
            // may leave the cross-walk entry out.
            base.SiteApplication.Configuration = new SiteApplicationConfiguration[] { config, code };
        }

        #endregion
    }
}
