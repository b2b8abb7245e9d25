/*
 * Loads sample databases into an installed MySQL server during configuration. The constructor
 * lists five steps: find sample script folders, start the server if it is not already running,
 * build a connection string, run the scripts, and stop the server. The steps share state through
 * fields. StartServerProcess sets _controller, which GetConnection needs. GetConnection sets
 * _connectionString, and CheckForFeaturesToConfigure fills _databasesToInstall; RunDatabaseScripts
 * uses both. ServerPackage and the credentials in Settings must be set before the steps run, which
 * the ServerAccessPanel page does.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using WexInstaller.Core;
using WexInstaller.Core.Common;
using WexInstaller.Core.Controllers;
using WexInstaller.Core.Enums;
using WexInstaller.Plugins.Properties;
using WexInstaller.Plugins.Server;
using WexInstaller.Core.Extensions;
using MySql.Data.MySqlClient;
using System.Diagnostics;

namespace WexInstaller.Plugins.Examples
{
  [ProductConfiguration("examples", 1)]
  public class ExamplesConfigurationController : ProductConfigurationController
  {
    #region Constructors
   
    public ExamplesConfigurationController()
    {
      CurrentState = ConfigState.Installed_Unconfigured;
      Logger.LogInformation("Product configuration controller created.");

      LoadConfigSteps();
    }

    #endregion

    #region Public And Override Methods

    public override void Init()
    {
      CurrentState = ConfigState.Installed_Unconfigured;
      // Settings reads the object created here, so Package must already be assigned when Init
      // runs.
      settings = new ExamplesSettings(Package);
      base.Init();
    }

    #endregion

    #region Methods

    void LoadConfigSteps()
    {
      // The order matters. GetConnection reads _controller, which StartServerProcess sets, and
      // RunDatabaseScripts reads what the first and third steps store.
      ConfigSteps = new List<ConfigurationStep>()
        {
          new ConfigurationStep(Resources.ConfigInfoCheckingFeaturesToConfigure, 3, CheckForFeaturesToConfigure),
          new ConfigurationStep(Resources.ConfigInfoStartServer, 3, StartServerProcess),
          new ConfigurationStep(Resources.ConfigInfoGetConnectionInformation, 3, GetConnection),
          new ConfigurationStep(Resources.ConfigInfoRunScripts, 60, RunDatabaseScripts),
          new ConfigurationStep(Resources.ConfigInfoStopServer, 3, StopServerProcess)
        };
    }

    #endregion

    #region Overrides
    /// <summary>
    /// Yields null if the base settings object is not an ExamplesSettings.
    /// </summary>
    public ExamplesSettings Settings
    {
      get { return settings as ExamplesSettings; }
    }

    /// <summary>
    /// ServerAccessPanel sets this only after a connection with the entered credentials succeeds;
    /// StartServerProcess dereferences it.
    /// </summary>
    public Package ServerPackage { get; set; }

    public override void SetPages()
    {
      Pages.Clear();
      Pages.Add(new ServerAccessPanel(this));
    }
    #endregion

    /// <summary>
    /// Builds the connection from the user and password the panel stored in Settings. A null or
    /// empty result is reported and thrown, so the step fails instead of leaving RunDatabaseScripts
    /// a blank string.
    /// </summary>
    private void GetConnection()
    {
      _connectionString = _controller.GetConnectionString(this.Settings.Username, this.Settings.Password, false);

      if (string.IsNullOrEmpty(_connectionString))
      {
        ReportError(Resources.ConfigErrorServerBadConnectionString);
        throw new Exception(Resources.ConfigErrorServerBadConnectionString);
      }
    }
    string _connectionString = null;

    /// <summary>
    /// A server that is already running is used as is. _needStopProcess stays false, so
    /// StopServerProcess leaves it running. Otherwise mysqld starts with the server's own config
    /// file, taken from IniDirectory and ConfigFile.
    /// </summary>
    void StartServerProcess()
    {
      _controller = ServerPackage.Controller as ServerConfigurationController;
      _needStopProcess = false;
      if (_controller.IsRunning())
        return;

      StartServerProcess(ServerPackage.Controller.InstallDirectory, Path.Combine(_controller.Settings.IniDirectory, _controller.Settings.ConfigFile));
      _needStopProcess = true;
    }

    /// <summary>
    /// baseDirectory is joined by plain concatenation, so it needs a trailing separator:
    /// "C:\\Srv\\" gives "\"C:\\Srv\\bin\\mysqld.exe\"". The result only says whether the launch
    /// threw, not whether the server accepts connections yet.
    /// </summary>
    bool StartServerProcess(string baseDirectory, string configurationFile)
    {
      bool success = false;
      ReportStatus("Starting the server as a process for configuration");
      string mysqldPath = string.Format("\"{0}bin\\mysqld.exe\"", baseDirectory);
      ProcessStartInfo mysqldStartInfo = new ProcessStartInfo(mysqldPath)
      {
        Arguments = string.Format("--defaults-file=\"{0}\" --console", configurationFile),
        RedirectStandardError = true,
        RedirectStandardOutput = true,
        RedirectStandardInput = true,
        UseShellExecute = false,
        CreateNoWindow = false,
        WindowStyle = ProcessWindowStyle.Normal
      };
      
      _mysqlProcess = new Process()
      {
        StartInfo = mysqldStartInfo
      };
      try
      {
        this.ReportStatus("Starting process: " + mysqldStartInfo.FileName + mysqldStartInfo.Arguments);
        // Output lines are forwarded to the status log as they arrive. A null Data value marks the
        // end of the stream and is skipped.
        _mysqlProcess.OutputDataReceived += (sender, output) =>
        {
          if(output.Data != null)
            ReportStatus(output.Data);
        };

        _mysqlProcess.ErrorDataReceived += (sender, output) =>
        {
          if (output.Data != null)
            ReportStatus(output.Data);
        };

        _mysqlProcess.Start();
        // Asynchronous reading can only begin after Start, and needs the redirect flags set above.
        _mysqlProcess.BeginErrorReadLine();
        _mysqlProcess.BeginOutputReadLine();
        
        success = true;
        this.ReportStatus("Started process: " + mysqldStartInfo.FileName + mysqldStartInfo.Arguments);

      }
      catch (Exception ex)
      {
        Logger.LogError("running mysql server failed with error messages:" + Environment.NewLine + ex.Message + Environment.NewLine);
        success = false;
      }

      return success;
    }

    bool _needStopProcess = false;
    private Process _mysqlProcess;
    ServerConfigurationController _controller;
    /// <summary>
    /// Kills only a process this controller started. WaitForExit ensures it has ended before
    /// Dispose releases the handle.
    /// </summary>
    private void StopServerProcess()
    {
      if (_needStopProcess)
      {
        this.ReportStatus("Stopping server process: " + _mysqlProcess.StartInfo.FileName + _mysqlProcess.StartInfo.Arguments);
        _mysqlProcess.Kill();
        _mysqlProcess.WaitForExit();
        this.ReportStatus("Stopped server process: " + _mysqlProcess.StartInfo.FileName + _mysqlProcess.StartInfo.Arguments);
        _mysqlProcess.Dispose();
      }
    }

    List<SampleDatabase> _databasesToInstall;
    /// <summary>
    /// Each immediate subfolder of SampleDbLocation is one candidate database. File suffixes are
    /// compared case-insensitively. For example, a folder holding "World-Schema.sql" and
    /// "world-data.sql" gets both files. A folder with only a data file is dropped. If several
    /// files match one suffix, the last one listed wins. An empty location leaves an empty list, so
    /// no scripts run.
    /// </summary>
    void CheckForFeaturesToConfigure()
    {
      List<SampleDatabase> databasesToInstall = new List<SampleDatabase>();

      ReportStatus(Resources.ConfigInfoCheckingFeaturesToConfigure);

      if(string.IsNullOrEmpty(Settings.SampleDbLocation))
      {
        ReportStatus(Resources.ConfigInfoNoSampleDbsToConfigure);
        _databasesToInstall = databasesToInstall;
        return;
      }

      var dirs = Directory.GetDirectories(Settings.SampleDbLocation);
      foreach(var directory in dirs)
      {
        SampleDatabase db = new SampleDatabase() { Path = directory, Installed = false };
        var files = Directory.GetFiles(directory);
        foreach(var file in files)
        {
          var fl = file.ToLowerInvariant();
          if (fl.EndsWith("-schema.sql"))
            db.SchemaFile = file;
          else if (fl.EndsWith("-data.sql"))
            db.DataFile = file;
        }
        if (!string.IsNullOrEmpty(db.SchemaFile))
          databasesToInstall.Add(db);
      }
      _databasesToInstall = databasesToInstall;
    }

    /// <summary>
    /// One connection serves all databases. If it fails to open, the error is reported and
    /// rethrown. A failure in one database's scripts is reported and the loop moves on; that
    /// database keeps Installed false.
    /// </summary>
    void RunDatabaseScripts()
    {
      using (MySqlConnection conn = new MySqlConnection(_connectionString))
      {
        try
        {
          conn.Open();
        }
        catch
        {
          ReportError(Resources.ConfigErrorCouldNotOpenDatabase);
          throw;
        }

        ReportStatus("Configuring examples");
        MySqlScript script = new MySqlScript(conn);
        foreach (var db in _databasesToInstall)
        {
          if (!db.Installed && !string.IsNullOrEmpty(db.SchemaFile))
          {
            try
            {
              script.Query = File.ReadAllText(db.SchemaFile, Encoding.GetEncoding("Latin1"));
              script.Execute();

              // The data script is optional and runs only after its schema script succeeded.
              if (!string.IsNullOrEmpty(db.DataFile))
              {
                script.Query = File.ReadAllText(db.DataFile, Encoding.GetEncoding("Latin1"));
                script.Execute();
              }
                
              // Set only when every script for this database executed without throwing.
              db.Installed = true;
            }
            catch(Exception ex)
            {
              ReportError(string.Format(Resources.ConfigErrorInstallingSampleDatabase, ex.ToString()));
            }
          }
        }
      }
    }
  }

  [Serializable]
  public class ExamplesSettings : ControllerSettings
  {
    /// <summary>
    /// Filled from the registry value "Sample Databases"; it is null when there is no key.
    /// </summary>
    public string SampleDbLocation;

    public ExamplesSettings(Package p)
      : base(p)
    {
    }

    [System.ComponentModel.DefaultValue("root")]
    [ControllerSetting("Username with root privileges", "username")]
    public string Username { get; set; }

    [ControllerSetting("Password for the user provided", "password")]
    public string Password { get; set; }

    protected override void LoadInstalled(Microsoft.Win32.RegistryKey key)
    {
      SampleDbLocation = key != null ? key.GetValue<string>("Sample Databases") : null;
      base.LoadInstalled(key);
    }

  }

  /// <summary>
  /// The scripts found in one sample folder, plus whether they have been applied.
  /// </summary>
  public class SampleDatabase
  {
    public string Path { get; set; }
    public string SchemaFile { get; set; }
    public string DataFile { get; set; }
    public bool Installed { get; set; }
  }

}
