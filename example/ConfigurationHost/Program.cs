// Example program playing the host's part, and no more: it makes one plug-in for a site of the
// manifest, shows the plug-in's settings page and writes the site back to the manifest on Save.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Serialization;
using AutoUpdate.Configuration.PlugIn;
using ClientUpdateService.Configuration.Plugin;
using IntegrationLocalAgent.Configuration.Plugin;
using MDSLocalAgent.Configuration.Plugin;
using TalveVia.Configuration.Plugin;

namespace ConfigurationHost
{
	/// <summary>
	/// Starts with: ConfigurationHost &lt;plug-in class name&gt; [manifest path].
	/// </summary>
	public static class Program
	{
		[STAThread]
		public static int Main(string[] args)
		{
			Dictionary<string, Type> plugInTypes = FindPlugInTypes();
			if (args.Length == 0 || !plugInTypes.ContainsKey(args[0]))
			{
				Console.WriteLine("Usage: ConfigurationHost <plug-in class name> [manifest path]");
				Console.WriteLine("Plug-in classes: " + string.Join(", ", plugInTypes.Keys));
				return 1;
			}

			string manifestPath = args.Length > 1 ? args[1] : "Site.Manifest";
			Site site = LoadSite(manifestPath);
			IGlobalConfigRetriever configRetriever = new AppSettingsConfigRetriever();

			// The client update service comes first: it owns the service manager config that the
			// other pages read and write.
			ApplicationPlugin plugIn = CreatePlugIn(typeof(ClientUpdateServiceConfigurationPlugin), site, configRetriever);
			if (args[0] != typeof(ClientUpdateServiceConfigurationPlugin).Name)
				plugIn = CreatePlugIn(plugInTypes[args[0]], site, configRetriever);

			Application application = new Application();
			if (plugIn.ConfigControl == null)
			{
				plugIn.UpdateConfigs();
				SaveSite(site, manifestPath);
				return 0;
			}

			Window window = new Window { Title = plugIn.ApplicationDisplay, Width = 700, Height = 650 };
			Button save = new Button { Content = "Save", Width = 75, Margin = new Thickness(6), HorizontalAlignment = HorizontalAlignment.Right };
			save.Click += delegate
			{
				if (!plugIn.IsValid)
				{
					MessageBox.Show(window, plugIn.ValidateConfigurations(), plugIn.ApplicationDisplay);
					return;
				}
				plugIn.UpdateConfigs();
				SaveSite(site, manifestPath);
				window.Close();
			};

			DockPanel panel = new DockPanel();
			DockPanel.SetDock(save, Dock.Bottom);
			panel.Children.Add(save);
			panel.Children.Add(plugIn.ConfigControl);
			window.Content = panel;
			return application.Run(window);
		}

		/// <summary>
		/// The non-abstract plug-in classes of the four plug-in assemblies, by class name.
		/// </summary>
		private static Dictionary<string, Type> FindPlugInTypes()
		{
			Assembly[] assemblies =
			{
				typeof(ClientUpdateServiceConfigurationPlugin).Assembly,
				typeof(IntegrationLocalAgentConfigurationPlugin).Assembly,
				typeof(MDSLocalAgentConfigurationPlugin).Assembly,
				typeof(TalveViaConfigurationPlugin).Assembly
			};
			return assemblies.SelectMany(assembly => assembly.GetTypes())
				.Where(type => typeof(ApplicationPlugin).IsAssignableFrom(type) && !type.IsAbstract)
				.ToDictionary(type => type.Name);
		}

		/// <summary>
		/// Makes the plug-in for the site's application that it owns, adding the application
		/// where the site has none yet.
		/// </summary>
		private static ApplicationPlugin CreatePlugIn(Type plugInType, Site site, IGlobalConfigRetriever configRetriever)
		{
			SiteApplication[] applications = site.applications ?? new SiteApplication[0];
			SiteApplication siteApplication = applications.FirstOrDefault(application => application.plugIn == plugInType.Name);
			if (siteApplication == null)
			{
				siteApplication = new SiteApplication { plugIn = plugInType.Name };
				site.applications = applications.Concat(new[] { siteApplication }).ToArray();
			}
			return (ApplicationPlugin)Activator.CreateInstance(plugInType, site, siteApplication, configRetriever);
		}

		private static Site LoadSite(string manifestPath)
		{
			if (!File.Exists(manifestPath))
			{
				return new Site
				{
					code = ConfigurationManager.AppSettings["SiteCode"],
					authorizationCode = ConfigurationManager.AppSettings["AuthorizationCode"]
				};
			}

			using (StreamReader reader = new StreamReader(manifestPath))
				return (Site)new XmlSerializer(typeof(Site)).Deserialize(reader);
		}

		private static void SaveSite(Site site, string manifestPath)
		{
			using (StreamWriter writer = new StreamWriter(manifestPath))
				new XmlSerializer(typeof(Site)).Serialize(writer, site);
		}

		/// <summary>
		/// Answers the plug-ins' global settings from this program's appSettings.
		/// </summary>
		private sealed class AppSettingsConfigRetriever : IGlobalConfigRetriever
		{
			public string GetGlobalConfig(string name)
			{
				return ConfigurationManager.AppSettings[name];
			}
		}
	}
}
