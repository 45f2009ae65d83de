using System;
using System.Configuration;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Xml;
using AutoUpdate.Configuration.PlugIn;
using System.Windows.Threading;
using AutoUpdate.Configuration.PlugIn.Utility;

namespace TalveVia.Configuration.Plugin
{
	/// <summary>
	/// Configuration user control that will manage configuration for the
	/// talvevia remoting client communication application.
	/// </summary>
	public partial class TalveViaV2Configuration : ConfigControl
	{
		/// <summary>
		/// Creates a new instance.
		/// </summary>
		/// <param name="plugIn"><see cref="ApplicationPlugin"/> that contains controls of scripts.</param>
		public TalveViaV2Configuration(ApplicationPlugin plugIn) : base(plugIn)
		{
			InitializeComponent();
		}

		/// <summary>
		/// Updates UI controls with configuration settings contained in given <see cref="ApplicationPlugin"/>.
		/// </summary>
		/// <param name="plugIn"><see cref="ApplicationPlugin"/> that contains controls of scripts.</param>
		public override void UpdateUI(ApplicationPlugin plugIn)
		{
			base.UpdateUI(plugIn);

			// Only the service's .NET config is read here. A missing entry is not an error and
			// shows today's date in its place.
			SiteApplicationConfiguration config = plugIn.GetApplicationConfig("RENBEBEX.TalveVia.Service.dll.config");
			

			if (config != null)
			{
				System.Configuration.Configuration settings = plugIn.GetDotNetAppConfig(config);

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
						// The value is in milliseconds. For example, 1800000 / 1000 / 60 gives
						// "30" minutes. Text that is not numeric throws here.
						double pollRateValue = double.Parse(workItemPollingRate);

						// Configuration file stores polling rate in milliseconds, but UI is displaying in minutes
						this.WorkItemPollingRateInMinutes.Text = (pollRateValue / 1000 / 60).ToString();
					}
				}

				// Set a value here if there is no value
				if (string.IsNullOrEmpty(this.WorkItemPollingRateInMinutes.Text))
				{
					// Applies only when neither the minutes key nor the older millisecond key
					// produced a value.
					this.WorkItemPollingRateInMinutes.Text = "30";
				}

				// The date is parsed under the invariant culture, matching the format InitConfigs
				// writes.
				this.ConfigFileDate.Value = DateTime.Parse(config.configDate, CultureInfo.InvariantCulture);
			}
			// no configuration, so use current date
			else
				this.ConfigFileDate.Value = DateTime.Now;

			// Lookup the trace setting
			XmlNode xmlNode = plugIn.ServiceManagerConfig.AsXmlDocument().SelectSingleNode("//configuration/system.diagnostics/switches/add[@name='TalveViaTrace']");

			// Update the trace setting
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
	}
}
