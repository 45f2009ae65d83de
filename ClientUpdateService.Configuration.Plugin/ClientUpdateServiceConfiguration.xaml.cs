/*
 * Loads stored settings into the configuration control for the client update service. UpdateUI
 * runs the base refresh, then shows the service dll config's date in the date control. It then
 * reads the ServiceHostTrace switch from the service manager exe config into the control's data,
 * falling back to "0". The plugin's UpdateConfigs later reads that data back with GetData.
 */
namespace ClientUpdateService.Configuration.Plugin
{
	using AutoUpdate.Configuration.PlugIn;
	using System;
	using System.CodeDom.Compiler;
	using System.Configuration;
	using System.Globalization;
	using System.Windows;
	using System.Windows.Controls;
	using System.Xml;


	/// <summary>
	/// Interaction logic for ClientUpdateServiceConfiguration.xaml
	/// </summary>
	public partial class ClientUpdateServiceConfiguration : ConfigControl
	{
		/// <summary>
		/// The plugin argument is not kept; UpdateUI receives the plugin again on each refresh.
		/// </summary>
		public ClientUpdateServiceConfiguration(ApplicationPlugin plugIn)
		{
			this.InitializeComponent();
		}

		public override void UpdateUI(ApplicationPlugin plugIn)
		{
			base.UpdateUI(plugIn);

			#region Update service manager exe.config settings

			SiteApplicationConfiguration configFile = plugIn.GetApplicationConfig("ZenleZa.AutoUpdate.ClientUpdateService.dll.config");
			// When the lookup returns null, the date control keeps whatever value it already had.
			if (configFile != null)
			{
				// The stored date is written month first under the invariant culture, so it is
				// read back the same way on any machine.
				this.ConfigFileDate.Value = DateTime.Parse(configFile.configDate, CultureInfo.InvariantCulture);
			}

			// This name, including the leading parent-directory step, is the same one the plugin
			// uses to create and save the service manager file.
			configFile = plugIn.GetApplicationConfig("..\\SigmaCare.AutoUpdate.ServiceManager.exe.config");
			Configuration config = plugIn.GetDotNetAppConfig(configFile);

			string serviceHostTraceValue = "0";
			string talveViaTraceValue = "0";

			if (config != null)
			{
				ConfigurationSection section = config.GetSection("system.diagnostics");
				// since we don't reference System.Diagnostics we have to access the value with reflection
				ConfigurationElementCollection switches = (ConfigurationElementCollection)section.GetType().GetProperty("Switches").GetValue(section, null);

				foreach (ConfigurationElement element in switches)
				{
					// Both sides are lowered before comparing, so a switch named
					// "servicehosttrace" in any letter case also matches.
					if (element.ElementInformation.Properties["name"].Value.ToString().ToLower() == "ServiceHostTrace".ToLower())
					{
						serviceHostTraceValue = element.ElementInformation.Properties["value"].Value.ToString();
					}
					else if (element.ElementInformation.Properties["name"].Value.ToString().ToLower() == "TalveViaTrace".ToLower())
					{
						talveViaTraceValue = element.ElementInformation.Properties["value"].Value.ToString();
					}
				}

			}

			// Unlike the loop above, this XPath match on the name attribute is case-sensitive, so
			// only a switch named exactly ServiceHostTrace is picked up and any other spelling
			// yields "0".
			XmlNode node = configFile.AsXmlDocument().SelectSingleNode("//configuration/system.diagnostics/switches/add[@name='ServiceHostTrace']");
			if (node != null)
				this.SetData("ServiceHostTrace", node.Attributes["value"].Value);
			else
				this.SetData("ServiceHostTrace", "0");

			#endregion
		}

		public override DependencyObject ParentControl
		{
			get
			{
				return this.grdMain;
			}
		}
	}
}
