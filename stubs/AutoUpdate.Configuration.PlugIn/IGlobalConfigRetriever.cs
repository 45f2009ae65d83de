// Stand-in for the host's plug-in API: the host's source of global settings.
namespace AutoUpdate.Configuration.PlugIn
{
	/// <summary>
	/// Gives the host's global settings to the plug-ins.
	/// </summary>
	public interface IGlobalConfigRetriever
	{
		/// <summary>
		/// Returns the value of the global setting with the given name.
		/// </summary>
		string GetGlobalConfig(string name);
	}
}
