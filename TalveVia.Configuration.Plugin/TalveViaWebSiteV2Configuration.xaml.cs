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
	/// talvevia client web site.
	/// </summary>
	public partial class TalveViaWebSiteV2Configuration : ConfigControl
	{
		/// <summary>
		/// Creates a new instance.
		/// </summary>
		/// <param name="plugIn"><see cref="ApplicationPlugin"/> that contains controls of scripts.</param>
		public TalveViaWebSiteV2Configuration(ApplicationPlugin plugIn) : base(plugIn)
		{
			InitializeComponent();
		}

		/// <summary>
		/// Updates UI controls with configuration settings contained in given <see cref="ApplicationPlugin"/>.
		/// </summary>
		/// <param name="plugIn"><see cref="ApplicationPlugin"/> that contains controls of scripts.</param>
		public override void UpdateUI(ApplicationPlugin plugIn)
		{
			// Runs before the file is read so the framework can set up the controls first;
			// anything the file supplies then overrides it.
			base.UpdateUI(plugIn);

            SiteApplicationConfiguration config = plugIn.GetApplicationConfig("TalveViaClientWebSiteConfigurationSettings.xml");

            if (config != null)
            {
                System.Configuration.Configuration settings = plugIn.GetDotNetAppConfig(config);

                // Apply any settings that are in the configuration file
                base.ApplyConfigSettings(settings);

                // Find the RequireSSL section in the config file
                if (!String.IsNullOrEmpty(config.Value))
                {
                    XmlDocument doc = new XmlDocument();
                    // LoadXml throws if the stored text is not well-formed XML, so a damaged
                    // settings file stops the screen from loading.
                    doc.LoadXml(config.Value);

                    // The key is matched exactly and is case sensitive. A file without a
                    // RequireSSL entry gives a null node and leaves the check box as it is.
                    XmlNode node = doc.SelectSingleNode("//configuration/appSettings/add[@key='RequireSSL']");

                    // Read the value from the config and set it in the check box (true or false string)
                    if (node != null)
                        base.SetData("RequireSSL", node.Attributes["value"].Value);
                }

                // configDate has to be a date string that DateTime.Parse can read under the
                // invariant culture, or parsing throws.
                this.ConfigFileDate.Value = DateTime.Parse(config.configDate, CultureInfo.InvariantCulture);
            }
            else
                this.ConfigFileDate.Value = DateTime.Now;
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
