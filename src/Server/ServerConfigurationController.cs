using System;
using System.Data.Common;
using System.Net.Sockets;
using Microsoft.Win32;
using WexInstaller.Core;
using WexInstaller.Core.Common;
using WexInstaller.Core.Controllers;
using WexInstaller.Core.Extensions;

namespace WexInstaller.Plugins.Server
{
  /// <summary>
  /// The installed database server on this machine, as the other products reach it.
  /// </summary>
  [ProductConfiguration("server", 1)]
  public class ServerConfigurationController : ProductConfigurationController
  {
    public override void Init()
    {
      settings = new ServerSettings(Package);
      base.Init();
    }

    public ServerSettings Settings
    {
      get { return settings as ServerSettings; }
    }

    /// <summary>
    /// The server counts as running when something accepts connections on its port.
    /// </summary>
    public bool IsRunning()
    {
      using (TcpClient client = new TcpClient())
      {
        try
        {
          client.Connect("localhost", Settings.Port);
          return true;
        }
        catch (SocketException)
        {
          return false;
        }
      }
    }

    public string GetConnectionString(string user, string password, bool pooling)
    {
      DbConnectionStringBuilder builder = new DbConnectionStringBuilder();
      builder["Server"] = "localhost";
      builder["Port"] = Settings.Port;
      builder["User Id"] = user;
      builder["Password"] = password;
      builder["Pooling"] = pooling;
      return builder.ConnectionString;
    }
  }

  [Serializable]
  public class ServerSettings : ControllerSettings
  {
    public ServerSettings(Package p)
      : base(p)
    {
    }

    public int Port { get; set; }
    public string IniDirectory { get; set; }
    public string ConfigFile { get; set; }

    /// <summary>
    /// The root password given while configuring the server, when there was one.
    /// </summary>
    public string ExistingRootPassword { get; set; }

    protected override void LoadInstalled(RegistryKey key)
    {
      if (key != null)
      {
        Port = key.GetValue<int>("Port");
        IniDirectory = key.GetValue<string>("IniDirectory");
        ConfigFile = key.GetValue<string>("ConfigFile");
      }
      base.LoadInstalled(key);
    }
  }
}
