using System;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.Xml;
using AutoUpdate.Configuration.PlugIn;

namespace TalveVia.Configuration.Plugin
{
	/// <summary>
	/// Configuration user control that will manage configuration for the
	/// talvevia remoting client communication application.
	/// </summary>
	public partial class TalveViaConfiguration : ConfigControl
	{
		#region [ Members ]

		// Fields
		private string m_remotingConfigFile;

		#endregion

		#region [ Constructors ]

		/// <summary>
		/// Creates a new instance.
		/// </summary>
		/// <param name="plugIn"><see cref="ApplicationPlugin"/> that contains controls of scripts.</param>
		public TalveViaConfiguration(ApplicationPlugin plugIn) : base(plugIn)
		{
			InitializeComponent();
		}
		#endregion

		#region [ Methods ]

		/// <summary>
		/// Updates UI controls with configuration settings contained in given <see cref="ApplicationPlugin"/>.
		/// </summary>
		/// <param name="plugIn"><see cref="ApplicationPlugin"/> that contains controls of scripts.</param>
		public override void UpdateUI(ApplicationPlugin plugIn)
		{
			base.UpdateUI(plugIn);

			SiteApplicationConfiguration config = plugIn.GetApplicationConfig("RENBEBEX.TalveVia.Service.dll.config");

			if (config != null)
			{
				System.Configuration.Configuration settings = plugIn.GetDotNetAppConfig(config);

				// Read the remoting file setting
				m_remotingConfigFile = System.IO.Path.GetFileName(settings.AppSettings.Settings["RemotingConfigFile"].Value);

				// Apply any settings that are in the configuration file
				base.ApplyConfigSettings(settings);

				// Confirm that there is a value for poll rate
				if (string.IsNullOrEmpty(this.WorkItemPollingRateInMinutes.Text))
				{
					// Try retrieving from config file
					string workItemPollingRate = GetAppSettingValue(settings, "WorkItemPollingRate");

					// Default poll rate
					if (!string.IsNullOrEmpty(workItemPollingRate))
					{
						double pollRateValue = double.Parse(workItemPollingRate);

						// Configuration file stores polling rate in milliseconds, but UI is displaying in minutes
						this.WorkItemPollingRateInMinutes.Text = (pollRateValue / 1000 / 60).ToString();
					}
				}

				// Set a value here if there is no value
				if (string.IsNullOrEmpty(this.WorkItemPollingRateInMinutes.Text))
				{
					this.WorkItemPollingRateInMinutes.Text = "30";
				}

				this.ConfigFileDate.Value = DateTime.Parse(config.configDate, CultureInfo.InvariantCulture);
			}
			// no configuration, so use current date
			else
				this.ConfigFileDate.Value = DateTime.Now;

			// Read the remoting CCO Configuration
            config = plugIn.GetApplicationConfig(m_remotingConfigFile);

			// Got some configuration
			if (config != null && !string.IsNullOrEmpty(config.Value))
			{
				XmlDocument doc = new XmlDocument();
				doc.LoadXml(config.Value);

				// Matches the provider by its exact type string. If the text differs at all, node
				// is null and the lines below fail.
				XmlNode node = doc.SelectSingleNode("//configuration/system.runtime.remoting/application/channels/channel[@ref='http']/clientProviders/provider[@type='RENBEBEX.TalveVia.Client.Communications.SecurityClientChannelSinkProvider,RENBEBEX.TalveVia.Client']");

				// Apply Account and Facility to UI Fields
				base.SetData("AccountID", node.Attributes["AccountID"].Value);
				// Each attribute must be present on the provider element, or the lookup returns
				// null and reading Value throws.
				base.SetData("FacilityID", node.Attributes["FacilityID"].Value);
				base.SetData("UserName", node.Attributes["UserName"].Value);
				base.SetData("Password", node.Attributes["Password"].Value);
            }


			// Lookup the trace setting
            XmlNode xmlNode = plugIn.ServiceManagerConfig.AsXmlDocument().SelectSingleNode("//configuration/system.diagnostics/switches/add[@name='TalveViaTrace']");

			// Update the trace setting - xmlNode can be null if this is the first time this plugin is being configured
            if( xmlNode != null )
            	base.SetData("TalveViaTrace", xmlNode.Attributes["value"].Value);
            else
                base.SetData("TalveViaTrace", "0");

		}

		/// <summary>
		/// Gets parent <see cref="DependencyObject"/> for control.
		/// </summary>
		public override DependencyObject ParentControl
		{
			get { return this.grdMain; }
		}

		/// <summary>
		/// Returns the configured Remoting Config File reference
		/// </summary>
		public string RemotingConfigFile
		{
			// Read by the plug-in in UpdateConfigs to find which remoting file to rewrite.
			get { return m_remotingConfigFile; }
		}


		#endregion
	}
}
