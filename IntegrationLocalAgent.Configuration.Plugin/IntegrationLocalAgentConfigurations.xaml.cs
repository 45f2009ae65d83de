/*
 * Loads the local agent service library's XML configuration into the controls of a WPF settings
 * page and lets the user edit its processors and routing rules. UpdateUI gets the stored config,
 * or builds one from the template, and collects its processor names. It removes those processors
 * from a fresh template copy, then runs Configure on the template and then on the stored file, so
 * defaults for processors missing from the file are filled in first and the file's own values are
 * applied last. Configure sends values through SetData and parses each processor's initData with
 * ProcessConfigurationData. The remaining handlers switch groups of controls by processor
 * checkbox, keep routing rules as pipe-delimited strings in list view item Tags, and show stored
 * code crosswalk data in notepad.exe.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using Microsoft.Win32;
using System.Xml;
using System.Xml.Serialization;
using AutoUpdate.Configuration.PlugIn;
using System.Diagnostics;
using System.IO;

namespace IntegrationLocalAgent.Configuration.Plugin
{
	/// <summary>
	/// Interaction logic for IntegrationLocalAgentConfigurations.xaml
	/// </summary>
	public partial class IntegrationLocalAgentConfigurations : ConfigControl
	{
		/// <summary>
		/// Plug-in given to the constructor. Configure and the double-click handler use it to look
		/// up stored configs and the service manager config, so it must be set before UpdateUI
		/// runs.
		/// </summary>
		private ApplicationPlugin m_plugIn;

		public IntegrationLocalAgentConfigurations(ApplicationPlugin plugIn)
		{
			InitializeComponent();

			m_plugIn = plugIn;
		}

        #region ConfigControl Methods

        public override void UpdateUI(ApplicationPlugin plugIn)
        {
            base.UpdateUI(plugIn);

            // A missing file is replaced by one built from the template, so the page shows the
            // template's values.
            SiteApplicationConfiguration config = plugIn.GetApplicationConfig("RENBEBEX.Integration.LocalAgent.ServiceLibrary.dll.config");

            // The stored date is parsed with the invariant culture, and DateTime.Parse throws if
            // configDate is not a readable date. A config built from the template leaves the date
            // control unchanged.
            if (config != null)
                ConfigFileDate.Value = DateTime.Parse(config.configDate, CultureInfo.InvariantCulture);
            else
            {
                config = new SiteApplicationConfiguration();
                config.configFileName = "RENBEBEX.Integration.LocalAgent.ServiceLibrary.dll.config";
                config.SetXmlData(plugIn.LoadTemplateConfigFile(config));
            }

            XmlDocument configFile = config.AsXmlDocument();

            // The "*" step matches every child element of processors, including a "clear" element,
            // which has no name and is skipped below.
            XmlNodeList existingProcessors = configFile.SelectNodes("//configuration/RENBEBEX.Integration.LocalAgent.ServiceLibrary/serviceConfiguration/processors/*");
            List<string> processorNames = new List<string>();

            foreach (XmlNode existingProcessor in existingProcessors)
            {
                if (existingProcessor.Name == "clear")
                    continue;

                // Every other processor element must carry a name attribute, or reading Value
                // throws.
                processorNames.Add(existingProcessor.Attributes["name"].Value);
            }

            // Load the template before removing the nodes from the current configuration to copy over other settings from the template
            XmlDocument templateConfigFile = plugIn.LoadTemplateConfigFile(config);

            // Each stored processor is removed from the template copy, so the first Configure pass
            // only sets defaults for processors the stored file lacks. The second pass then
            // enables and fills in the stored ones.
            foreach (string processorName in processorNames)
            {
                XmlNode templateProcessor = templateConfigFile.SelectSingleNode(String.Format("//configuration/RENBEBEX.Integration.LocalAgent.ServiceLibrary/serviceConfiguration/processors/add[@name='{0}']", processorName));
                if (templateProcessor != null)
                    templateProcessor.ParentNode.RemoveChild(templateProcessor); // Do not re-add processors we found.  We'll add them back as part of the configuration process
            }

            Configure(templateConfigFile); // Configures with the template file
            Configure(configFile); // Configure with the actual file
        }

		/// <summary>
		/// Runs twice per UpdateUI, first on the template and then on the stored file. Any value
		/// found in both is left as the second pass set it, and the routing rule list is rebuilt on
		/// each pass.
		/// </summary>
		private void Configure(XmlDocument doc)
		{
			XmlNodeList processors = doc.SelectNodes("//configuration/RENBEBEX.Integration.LocalAgent.ServiceLibrary/serviceConfiguration/processors/*");

			foreach (XmlNode processor in processors)
			{
				if (processor.Name == "clear")
					continue;

				// Sets the processor's enabled flag and its initData fields before the crosswalk
				// check that follows.
				ProcessConfigurationData(processor);

                // Look for existing configuration files
                if (processor.Attributes["name"].Value.ToLower() == "LegacyMLLPADTProcessor".ToLower() ||
                    processor.Attributes["name"].Value.ToLower() == "LegacyFileSystemADTProcessor".ToLower())
                {
                    // Both legacy processor names are compared in lower case, so the match ignores
                    // case. Either one makes the page look for stored crosswalk data.
                    SiteApplicationConfiguration cwConfig = m_plugIn.GetApplicationConfig("CodeCrossWalk.xml");

                    if (cwConfig != null && !String.IsNullOrEmpty(cwConfig.Value))
                    {
                        // This marker text must match the one tested in
                        // LegacyCodeCrossWalkFile_MouseDoubleClick exactly, or double-clicking
                        // will not open the data.
                        LegacyCodeCrossWalkFile.Text = "[Existing Data (Double Click To View)]";
                    }
                }
            }

            // Trace
            XmlNode node = m_plugIn.ServiceManagerConfig.AsXmlDocument().SelectSingleNode("//configuration/system.diagnostics/switches/add[@name='LocalAgentTrace']");
            // The trace switch is read from the service manager config, not from doc, so both
            // passes give the same value. A missing switch is shown as "0".
            if (node != null)
                SetData("LocalAgentTrace", node.Attributes["value"].Value);
            else
                SetData("LocalAgentTrace", "0");

            // Web Service
            node = doc.SelectSingleNode("//configuration/system.serviceModel/client/endpoint[@binding='basicHttpBinding']");
            // A basicHttpBinding client endpoint takes precedence. The SOSADTServiceURL appSetting
            // is used only when no such endpoint exists.
            if (node != null)
            {
                // Base URL.
                SetData("PassthroughWebServiceADTEndPointURL", node.Attributes["address"].Value);				
            }
            else
            {
                node = doc.SelectSingleNode("//configuration/appSettings/add[@key='SOSADTServiceURL']");
                if (node != null)
                    SetData("PassthroughWebServiceADTEndPointURL", node.Attributes["value"].Value);
            }

            // Passthrough target
            node = doc.SelectSingleNode("//configuration/applicationSettings/RENBEBEX.Integration.HL7.PassthroughAdapter.Properties.Settings/setting[@name='RENBEBEX_Integration_HL7_PassthroughAdapter_BizTalkInboundService_InboundADTBizTalkWebService']/value");
            if (node != null)
                SetData("PassthroughTargetEnvironment", node.InnerText.ToLower().Replace("inboundadtwebservice.asmx", String.Empty));

            // Legacy target
            node = doc.SelectSingleNode("//configuration/applicationSettings/RENBEBEX.Integration.HL7.Properties.Settings/setting[@name='RENBEBEX_Integration_HL7_Messaging_BizTalk32_ResidentUpdateService']/value");
            if (node != null)
                SetData("LegacyTargetEnvironment", node.InnerText.ToLower().Replace("residentupdateservice.asmx", String.Empty));

            // Outbound ADT Endpoint target
            node = doc.SelectSingleNode("//configuration/applicationSettings/RENBEBEX.Integration.ResidentMgmt.Out.Properties.Settings/setting[@name='RENBEBEX_Integration_ResidentMgmt_Out_LocalAgents_BizTalk_ResidentNotificationService']/value");
            if (node != null)
                SetData("OutboundADTProcessorTargetEnvironment", node.InnerText.ToLower().Replace("residentnotificationservice.asmx", String.Empty));

            // Routing
            node = doc.SelectSingleNode("//configuration/RENBEBEX.Integration.HL7.Routing/messageRoutingConfiguration");

            if (node != null)
            {
                // Each attribute is passed under its own name with a "Passthrough" prefix. An
                // attribute named x is sent as "Passthroughx".
                foreach (XmlAttribute attr in node.Attributes)
                {
                    SetData("Passthrough" + attr.Name, attr.Value);
                }
            }

            // Legacy connection string
            node = doc.SelectSingleNode("//configuration/RENBEBEX.Integration.LocalAgent.ServiceLibrary/messageConfiguration/messages/add[@name='ADTMessage']");
            if (node != null)
            {
                // The ADTMessage element must have an initData attribute, or reading Value throws.
                string connstring = node.Attributes["initData"].Value;
                // This uses the same name=value;... format as ProcessConfigurationData, and each
                // part must contain '='. Empty parts are skipped and a value may itself hold '='.
                string[] connStringParts = connstring.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);

                foreach (string part in connStringParts)
                {
                    // Splitting with a count of 2 keeps later '=' signs in the value. The part
                    // "k=a=b" gives the name "k" and the value "a=b".
                    string name = part.Split(new[] { '=' }, 2)[0];
                    string value = part.Split(new[] { '=' }, 2)[1];

                    // We don't need to check for values that don't exist because those are part of the template
                    SetData("Legacy" + name, value);
                }
            }

            // Routing Rules
            XmlNodeList routingRules = doc.SelectNodes("//configuration/RENBEBEX.Integration.HL7.Routing/messageRoutingConfiguration/routingRules/add");
            // Clearing here means the second pass replaces any rows added from the template rather
            // than adding to them.
            lvwRoutingRules.Items.Clear();

            foreach (XmlNode routingRule in routingRules)
            {
                ListViewItem item = new ListViewItem();
                // Each routing rule element needs all eight attributes, or reading Value throws.
                // The anonymous object is the row shown in the list view.
                var rowData = new
                {
                    Name = routingRule.Attributes["name"].Value,
                    MSH3 = routingRule.Attributes["MSH3"].Value,
                    MSH6 = routingRule.Attributes["MSH6"].Value,
                    AccountID = routingRule.Attributes["accountID"].Value,
                    VendorInterfaceID = routingRule.Attributes["vendorInterfaceID"].Value,
					InterfaceType = routingRule.Attributes["interfaceType"].Value,
					UserName = routingRule.Attributes["userName"].Value,
					Password = routingRule.Attributes["password"].Value
                };

                item.Content = rowData;
                // The Tag keeps the full pipe-delimited rule string, which btnEdit_Click later
                // hands to the NewRoutingRule dialog.
                item.Tag = GetRoutingRuleData(rowData.Name, rowData.MSH3, rowData.MSH6, rowData.AccountID, rowData.VendorInterfaceID,
					rowData.UserName, rowData.Password, rowData.InterfaceType);

                lvwRoutingRules.Items.Add(item);
            }

            // Legacy Service configuration

            node = doc.SelectSingleNode("//configuration/RENBEBEX.Integration.LocalAgent.ServiceLibrary/serviceConfiguration");
            // Each attribute of serviceConfiguration is passed to SetData under its own attribute
            // name, with no prefix.
            if (node != null)
            {
                foreach (XmlAttribute attr in node.Attributes)
                {
                    SetData(attr.Name, attr.Value);
                }
            }
		}

		/// <summary>
		/// Reads a processor's semicolon-separated initData, such as
		/// "pollingRate=30000;default=true", into the matching controls. Each part must contain
		/// '=', otherwise indexing [1] throws; empty parts are skipped, and a value may itself
		/// hold '='.
		/// </summary>
		private void ProcessConfigurationData(XmlNode node)
		{
			string initData = node.Attributes["initData"].Value;
			string[] dataParts = initData.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
			
			// The control key prefix is the lowercased processor name. For example,
			// "LegacyMLLPADTProcessor" produces keys such as "legacymllpadtprocessorEnabled".
			string nodeName = MapLegacyProcessorName(node).ToLower();
			// The processor is marked enabled just for being listed, unless a "default" part turns
			// it off below.
			SetData(nodeName + "Enabled", true);

			foreach (string dataPart in dataParts)
			{
				string name = dataPart.Split(new[] { '=' }, 2)[0];
				string value = dataPart.Split(new[] { '=' }, 2)[1];

				if (name.ToLower() == "pollingrate")
				{
					// Milliseconds become whole seconds by integer division: 30000 gives 30 and
					// 1500 gives 1. A non-numeric value makes Int32.Parse throw.
					Int32 ms = Int32.Parse(value);
					ms /= 1000;

					SetData(nodeName + name, ms);
				}
				else if (name.ToLower() == "pollingfrequency")
				{
					Int32 ms = Int32.Parse(value);
					ms /= 1000;

					SetData(nodeName + name, ms);
				}
				else if (name.ToLower() == "default")
				{
					// Any "default" part unchecks the processor whatever its value, so
					// "default=false" also disables it.
					SetData(nodeName + "Enabled", false);
				}
				else if (name.ToLower() == "timeout")
				{
					Int32 ms = Int32.Parse(value);
					ms /= 1000;

					SetData(nodeName + name, ms);
				}
				else if (name.ToLower() == "supportedMessageTypes".ToLower())
				{
					// The list is split on commas, but selections are made only for processors
					// whose lowercased name starts with "passthrough". Each type selects the first
					// list item whose Tag text equals it, and types with no matching item are
					// ignored.
					string[] supportedMessageTypes = value.Split(',');

					foreach (string msgType in supportedMessageTypes)
					{
						if (nodeName.StartsWith("Passthrough".ToLower()))
						{
							foreach (ListBoxItem item in PassthroughSupportedMessageTypes.Items)
							{
								if (item.Tag.ToString() == msgType)
								{
									PassthroughSupportedMessageTypes.SelectedItems.Add(item);
									break;
								}
							}
						}
					}
				}
				else if (name.ToLower() == "endpoint" && nodeName == "OutboundADTProcessor".ToLower())
				{
					if (!String.IsNullOrEmpty(value))
					{
						string[] ipAndPort = value.Split(':');
						SetData("OutboundADTProcessorEndpointIP", ipAndPort[0]);
						SetData("OutboundADTProcessorEndpointPort", ipAndPort[1]);
					}
				}
				else
				{
					// Other settings go to the processor-specific key and also to a shared
					// "legacy" or "passthrough" key, so the shared controls of that processor
					// family show the value too.
					SetData(nodeName + name, value);

					if (nodeName.ToLower().StartsWith("legacy"))
						SetData("legacy" + name, value);
					if (nodeName.ToLower().StartsWith("passthrough"))
						SetData("passthrough" + name, value);
				}
			}
		}

		/// <summary>
		/// Returns the key prefix for a processor. Any processor of the SOS web service processor
		/// type, compared without regard to case, maps to "PassthroughWebServiceADTProcessor"
		/// whatever its name attribute. All other processors use their name attribute.
		/// </summary>
		private string MapLegacyProcessorName(XmlNode node)
		{
			if (node.Attributes["type"].Value.ToLower() == "RENBEBEX.Integration.SOS.LocalAgent.ADT.SOSWebServiceMessageProcessor, RENBEBEX.Integration.SOS.LocalAgent.ADT".ToLower())
				return "PassthroughWebServiceADTProcessor";

			return node.Attributes["name"].Value;
		}

		#region File Chooser

		/// <summary>
		/// Offers only .xml files. Choosing a file replaces the crosswalk text with its path, which
		/// also removes the marker the double-click handler looks for.
		/// </summary>
		private void btnOpenFile_Click(object sender, RoutedEventArgs e)
		{
			OpenFileDialog fileOpenDlg = new OpenFileDialog();

			fileOpenDlg.FileName = "";
			fileOpenDlg.DefaultExt = ".xml";
			fileOpenDlg.Filter = "XML Files (.xml)|*.xml";

			bool? dlgSuccess = fileOpenDlg.ShowDialog();

			if (dlgSuccess.HasValue && dlgSuccess.Value == true)
			{
				LegacyCodeCrossWalkFile.Text = fileOpenDlg.FileName;
			}
		}
		#endregion

        private void LegacyCodeCrossWalkFile_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Acts only while the marker set by Configure is shown. Once a file path has been
            // chosen, double-clicking does nothing.
            if (LegacyCodeCrossWalkFile.Text == "[Existing Data (Double Click To View)]")
            {
                // Load that config data to a file and open notepad

                // First, create a temporary file
                string tmp = Path.GetTempFileName();
                // The crosswalk config is fetched again, and its Value is written to a new,
                // uniquely named temp file so notepad.exe can open it.
                SiteApplicationConfiguration cwConfig = m_plugIn.GetApplicationConfig("CodeCrossWalk.xml");
                using (StreamWriter sw = new StreamWriter(tmp))
                {
                    sw.Write(cwConfig.Value);
                    sw.Flush();
                    sw.Close();
                }

                // Now open it in notepad
                ProcessStartInfo info = new ProcessStartInfo();
                info.FileName = "notepad.exe";
                info.Arguments = tmp;

                Process notepad = new Process();
                notepad.StartInfo = info;
                // Notepad is started and left running; this handler does not wait for it to exit.
                notepad.Start();
            }
        }

        #region Processor Enabled Methods

        private void LegacyEnabled_CheckChanged(object sender, RoutedEventArgs e)
        {
            CheckLegacyEnabled();
        }

        private void CheckLegacyEnabled()
        {
            // An indeterminate checkbox, where IsChecked is null, counts as unchecked here and in
            // the other Check methods.
            grdLegacyFileSystem.IsEnabled = LegacyFileSystemADTProcessorEnabled.IsChecked.HasValue ? LegacyFileSystemADTProcessorEnabled.IsChecked.Value : false ;
            grdLegacyMLLP.IsEnabled = LegacyMLLPADTProcessorEnabled.IsChecked.HasValue ? LegacyMLLPADTProcessorEnabled.IsChecked.Value : false;

            CheckLegacySharedEnabled();
        }

        private void CheckLegacySharedEnabled()
        {
			// The shared legacy settings stay usable while at least one legacy processor is
			// checked.
			bool enabled = (LegacyFileSystemADTProcessorEnabled.IsChecked.HasValue ? LegacyFileSystemADTProcessorEnabled.IsChecked.Value : false) ||
                (LegacyMLLPADTProcessorEnabled.IsChecked.HasValue ? LegacyMLLPADTProcessorEnabled.IsChecked.Value : false);
            
            EnableChildren(grdLegacyShared, enabled);

            // Both checkboxes are set back to enabled after EnableChildren, so they stay clickable
            // whatever that call changed.
            LegacyFileSystemADTProcessorEnabled.IsEnabled = true;
            LegacyMLLPADTProcessorEnabled.IsEnabled = true;
        }

        private void PassthroughEnabled_CheckChanged(object sender, RoutedEventArgs e)
        {
            CheckPassthroughEnabled();
        }

        private void CheckPassthroughEnabled()
        {
            grdPassthroughFileSystem.IsEnabled = PassthroughFileSystemADTProcessorEnabled.IsChecked.HasValue ? PassthroughFileSystemADTProcessorEnabled.IsChecked.Value : false;
            grdPassthroughMLLP.IsEnabled = PassthroughMLLPADTProcessorEnabled.IsChecked.HasValue ? PassthroughMLLPADTProcessorEnabled.IsChecked.Value : false;
            grdPassthroughWebService.IsEnabled = PassthroughWebServiceADTProcessorEnabled.IsChecked.HasValue ? PassthroughWebServiceADTProcessorEnabled.IsChecked.Value : false;

            CheckPassthroughSharedEnabled();
        }

        private void CheckPassthroughSharedEnabled()
        {
			bool enabled = 
                (PassthroughFileSystemADTProcessorEnabled.IsChecked.HasValue ? PassthroughFileSystemADTProcessorEnabled.IsChecked.Value : false) ||
                (PassthroughMLLPADTProcessorEnabled.IsChecked.HasValue ? PassthroughMLLPADTProcessorEnabled.IsChecked.Value : false) ||
                (PassthroughWebServiceADTProcessorEnabled.IsChecked.HasValue ? PassthroughWebServiceADTProcessorEnabled.IsChecked.Value : false);
            
			EnableChildren(grdPassthroughShared, enabled);

			// As in CheckLegacySharedEnabled, the processor checkboxes are set back to enabled
			// after EnableChildren runs.
			PassthroughFileSystemADTProcessorEnabled.IsEnabled = true;
			PassthroughMLLPADTProcessorEnabled.IsEnabled = true;
			PassthroughWebServiceADTProcessorEnabled.IsEnabled = true;

			// Edit and remove follow the list selection, using the same rule as
			// lvwRoutingRules_SelectionChanged.
			btnEdit.IsEnabled = lvwRoutingRules.SelectedItem != null;
			btnRemoveRoutingRule.IsEnabled = btnEdit.IsEnabled;
        }

        private void OutboundADTProcessorEnabled_CheckChanged(object sender, RoutedEventArgs e)
        {
            CheckOutboundADTEnabled();
        }

        private void CheckOutboundADTEnabled()
        {
            // The outbound controls follow their checkbox, and the checkbox itself is enabled
            // again afterwards so it can be unchecked.
            EnableChildren(grdOutboundADTProcessor, OutboundADTProcessorEnabled.IsChecked.HasValue ? OutboundADTProcessorEnabled.IsChecked.Value : false);
            OutboundADTProcessorEnabled.IsEnabled = true;
        }


        #endregion


        #endregion

        #region Routing Rules

        private void btnAddEdit_Click(object sender, RoutedEventArgs e)
		{
			// Passing null opens the dialog for a new rule. A row is added only when the dialog
			// returns true.
			NewRoutingRule rule = new NewRoutingRule(null);

			bool? success = rule.ShowDialog();

			if (success.HasValue && success.Value == true)
			{
				string data = GetRoutingRuleData(rule.txtName.Text, rule.txtMSH3.Text, rule.txtMSH6.Text, rule.txtAccountID.Text, rule.txtVendorInterfaceID.Text,
					rule.txtUserName.Text, rule.txtPassword.Text, rule.txtInterfaceType.Text);

				ListViewItem item = new ListViewItem();
				// The row's columns are read back out of the built string, so they show exactly
				// what is stored in the Tag.
				item.Content = new { Name = data.GetNamedValue("name"), MSH3 = data.GetNamedValue("MSH3"), MSH6 = data.GetNamedValue("MSH6"),
					AccountID = data.GetNamedValue("accountID"), VendorInterfaceID = data.GetNamedValue("vendorInterfaceID"),
					InterfaceType = data.GetNamedValue("interfaceType")
				};
				item.Tag = data;

				lvwRoutingRules.Items.Add(item);
			}
		}

		private void btnEdit_Click(object sender, RoutedEventArgs e)
		{
			string existingData = null;
			// Assumes a selected item. The edit button is enabled only when
			// lvwRoutingRules.SelectedItem is not null.
			ListViewItem item = (ListViewItem)lvwRoutingRules.SelectedItem;

			existingData = item.Tag.ToString();

			NewRoutingRule rule = new NewRoutingRule(existingData);

			bool? success = rule.ShowDialog();

			if (success.HasValue && success.Value == true)
			{
				existingData = GetRoutingRuleData(rule.txtName.Text, rule.txtMSH3.Text, rule.txtMSH6.Text, rule.txtAccountID.Text, rule.txtVendorInterfaceID.Text,
					rule.txtUserName.Text, rule.txtPassword.Text, rule.txtInterfaceType.Text);

				item.Content = new { Name = existingData.GetNamedValue("name"), MSH3 = existingData.GetNamedValue("MSH3"), MSH6 = existingData.GetNamedValue("MSH6"),
					AccountID = existingData.GetNamedValue("accountID"), VendorInterfaceID = existingData.GetNamedValue("vendorInterfaceID"),
					InterfaceType = existingData.GetNamedValue("interfaceType")
				};
				// The edited row replaces both its Content and its Tag, so a later edit starts
				// from the updated string.
				item.Tag = existingData;
			}
		}

		/// <summary>
		/// Builds the pipe-delimited rule string kept in each list item Tag. For example, the name
		/// "R1" with an MSH3 of "A" gives a string that begins "name=R1|MSH3=A|", followed by the
		/// other six fields in fixed order.
		/// </summary>
		private string GetRoutingRuleData(string name, string msh3, string msh6, string accountID, string vendorInterfaceID,
			string userName, string passWord, string interfaceType)
		{
			return String.Format("name={0}|MSH3={1}|MSH6={2}|accountID={3}|vendorInterfaceID={4}|userName={5}|password={6}|interfaceType={7}",
				name, msh3, msh6, accountID, vendorInterfaceID, userName, passWord, interfaceType);
		}

		private void lvwRoutingRules_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			btnEdit.IsEnabled = lvwRoutingRules.SelectedItem != null;
			btnRemoveRoutingRule.IsEnabled = btnEdit.IsEnabled;
		}

		#endregion

		private void btnRemoveRoutingRule_Click(object sender, RoutedEventArgs e)
		{
			// SelectedIndex is -1 when nothing is selected, so the click does nothing then.
			if (lvwRoutingRules.SelectedIndex > -1)
				lvwRoutingRules.Items.RemoveAt(lvwRoutingRules.SelectedIndex);
		}
	}
}
