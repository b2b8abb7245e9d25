// The plug-ins' strings and images. The images are blank placeholders (Properties/*.png).
using System.Drawing;

namespace WexInstaller.Plugins.Properties
{
  /// <summary>
  /// Every text is a literal returned from a property rather than looked up through a
  /// ResourceManager, so the strings do not change with the UI culture and need no .resx entry.
  /// </summary>
  internal static class Resources
  {
    internal static string AppName { get { return "Installer"; } }
    internal static string ConfigErrorCouldNotOpenDatabase { get { return "Could not open a connection to the server."; } }
    /// <summary>
    /// {0} is filled with the error detail; the tests remove "{0}" and match the rest as a prefix
    /// of the reported message.
    /// </summary>
    internal static string ConfigErrorInstallingSampleDatabase { get { return "Error installing a sample database: {0}"; } }
    internal static string ConfigErrorServerBadConnectionString { get { return "Could not build a connection string for the server."; } }
    internal static string ConfigInfoCheckingFeaturesToConfigure { get { return "Checking for sample databases to install"; } }
    internal static string ConfigInfoGetConnectionInformation { get { return "Getting the connection information"; } }
    internal static string ConfigInfoNoSampleDbsToConfigure { get { return "No sample databases to install"; } }
    internal static string ConfigInfoRunScripts { get { return "Running the sample database scripts"; } }
    internal static string ConfigInfoStartServer { get { return "Starting the server if it is not running"; } }
    internal static string ConfigInfoStopServer { get { return "Stopping the server if it was started"; } }
    /// <summary>
    /// {0} is filled with the folder path when the question is shown.
    /// </summary>
    internal static string FilesLeftBehind { get { return "Files are left in the install folder {0}. Delete them?"; } }
    /// <summary>
    /// These tips state the rule behind each warning sign on the dashboard page; in the tests a
    /// space in a host name, a letter in the port, an empty agent name or mismatched passwords each
    /// show a sign and disable Next.
    /// </summary>
    internal static string MemConfigEnterpriseMonitorOptionsAgentNameTip { get { return "The agent user name cannot be empty."; } }
    internal static string MemConfigEnterpriseMonitorOptionsAgentPasswordTip { get { return "The password cannot be empty, and both entries must match."; } }
    internal static string MemConfigEnterpriseMonitorOptionsCaption { get { return "Enterprise Monitor Options"; } }
    internal static string MemConfigEnterpriseMonitorOptionsHostnameTip { get { return "Use letters, digits, '-' and '.' only."; } }
    internal static string MemConfigEnterpriseMonitorOptionsTomcatSSLTip { get { return "The port must be a number."; } }
    internal static string MemConfigEventConfigureServiceError { get { return "Could not register the agent's service."; } }
    internal static string MemConfigEventConfigureServiceInfo { get { return "Registering and starting the agent's service"; } }
    internal static string MemConfigEventExternalProcessFailMessagePrequelError { get { return "Running an external process failed:"; } }
    internal static string MemConfigEventExternalProcessStartMessagePrequelInfo { get { return "Starting process: "; } }
    internal static string MemConfigEventWritingBootstrapPropertiesError { get { return "Could not write the agent's bootstrap properties."; } }
    internal static string MemConfigEventWritingBootstrapPropertiesInfo { get { return "Writing the agent's bootstrap properties"; } }
    /// <summary>
    /// The tests compare reported errors against these properties and not against copied text, so
    /// editing a message keeps them passing.
    /// </summary>
    internal static string MemConfigEventWritingNewUsersError { get { return "Could not write the monitored server's connection and users."; } }
    internal static string MemConfigEventWritingNewUsersInfo { get { return "Writing the monitored server's connection and users"; } }
    internal static string NoCompatibleServers { get { return "No installed server of a compatible version was found."; } }
    internal static string RemoveInstallFolderCaption { get { return "Remove install folder"; } }
    internal static string SamplesConnectionFailed { get { return "Connection failed."; } }
    internal static string SamplesConnectionSucceeded { get { return "Connection succeeded."; } }

    /// <summary>
    /// Each read builds a new Bitmap from the assembly stream, so callers get a separate instance
    /// every time and the decoding is repeated on every access.
    /// </summary>
    internal static Bitmap MySQLInstallerConfig_Done { get { return Image("MySQLInstallerConfig_Done"); } }
    internal static Bitmap MySQLInstallerConfig_Error { get { return Image("MySQLInstallerConfig_Error"); } }
    internal static Bitmap Server_Reflection { get { return Image("Server_Reflection"); } }
    internal static Bitmap fading_divider { get { return Image("fading_divider"); } }
    internal static Bitmap warning_sign { get { return Image("warning_sign"); } }

    /// <summary>
    /// The manifest name is the namespace prefix, then the name, then ".png"; for example,
    /// warning_sign becomes WexInstaller.Plugins.Properties.warning_sign.png.
    /// </summary>
    static Bitmap Image(string name)
    {
      // If no embedded resource has that name, GetManifestResourceStream returns null and the
      // Bitmap constructor throws, so a misnamed image shows up only when its property is first
      // read.
      return new Bitmap(typeof(Resources).Assembly.GetManifestResourceStream("WexInstaller.Plugins.Properties." + name + ".png"));
    }
  }
}
