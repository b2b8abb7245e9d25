/*
 * Exercises the agent plug-in without a dashboard. Install copies java.exe and memAgent.exe from
 * the test output folder into the layout the controller runs them from, and presets the host,
 * port, dashboard and agent fields. The tests then drive both option pages, check the warning
 * signs, and check the two properties files written under agent/etc. They also check the service
 * entry in the registry and its removal.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Win32;
using WexInstaller.Core.Enums;
using WexInstaller.Host;
using WexInstaller.Plugins.MEM_Agent;
using WexInstaller.Plugins.Properties;
using Xunit;

public class MemAgentTests
{
  /// <summary>
  /// The test output folder, which holds java.exe and memAgent.exe.
  /// </summary>
  static readonly string Tools = AppDomain.CurrentDomain.BaseDirectory;

  // An agent installed in a new folder, its tools where the controller runs them.
  static MEMAgentConfigurationController Install()
  {
    string folder = Installed.NewFolder();
    // agent/java/bin and agent/bin are where the controller expects the executables; configuration
    // then writes its files into agent/etc.
    Directory.CreateDirectory(Path.Combine(folder, "agent", "java", "bin"));
    Directory.CreateDirectory(Path.Combine(folder, "agent", "bin"));
    File.Copy(Path.Combine(Tools, "java.exe"), Path.Combine(folder, "agent", "java", "bin", "java.exe"));
    File.Copy(Path.Combine(Tools, "memAgent.exe"), Path.Combine(folder, "agent", "bin", "memAgent.exe"));
    var agent = (MEMAgentConfigurationController)Installed.Load("memagent",
      "[memagent]\nName = Agent\nVersion = 3.0.0\nArchitecture = X64\nServer = false\nInstallDirectory = " + folder + "\n");
    // Only the fields every test relies on; the user fields stay null unless a test sets them.
    MemSettings s = agent.Settings;
    s.DBHost = "db.local";
    s.DBPort = "3307";
    s.MEMHost = "dashboard.local";
    s.MEMPort = "18443";
    s.AgentUsername = "agent";
    s.AgentPassword = "agent pw";
    return agent;
  }

  static string[] Written(MEMAgentConfigurationController agent, string file)
  {
    return File.ReadAllLines(Path.Combine(agent.InstallDirectory, "agent", "etc", file));
  }

  static int RunServiceWrapper(string arguments)
  {
    // UseShellExecute = false starts the executable directly, so its exit code can be read after
    // WaitForExit.
    using (Process process = Process.Start(new ProcessStartInfo(Path.Combine(Tools, "memAgent.exe"), arguments) { UseShellExecute = false }))
    {
      process.WaitForExit();
      return process.ExitCode;
    }
  }

  [Fact]
  public void PagesCopyWhatIsTypedIntoTheSettings()
  {
    var agent = Install();
    using (var wizard = Installed.ShowPages(agent))
    {
      // Each key plus "TextBox" is a control name on the monitoring page, and the values are
      // compared in this order with the settings at the end.
      var values = new Dictionary<string, string> { { "hostname", "db" }, { "port", "3310" }, { "adminUser", "a" }, { "adminPassword", "ap" },
        { "generalUser", "g" }, { "generalPassword", "gp" }, { "limitedUser", "l" }, { "limitedPassword", "lp" }, { "group", "grp" } };
      foreach (var value in values)
        Installed.Type(wizard.Page, value.Key + "TextBox", value.Value);
      Installed.Find<CheckBox>(wizard.Page, "autoCreateUsersCheckBox").Checked = true;
      ((Button)wizard.AcceptButton).PerformClick();

      // After the first Next, the page is the dashboard page, which also has a control named
      // hostnameTextBox.
      Installed.Type(wizard.Page, "hostnameTextBox", "dash-1.local");
      Installed.Type(wizard.Page, "tomcatSSLPortTextBox", "18444");
      Installed.Type(wizard.Page, "agentNameTextBox", "ag");
      Installed.Type(wizard.Page, "agentPasswordTextBox", "pw");
      Installed.Type(wizard.Page, "agentPasswordMatchTextBox", "pw");
      ((Button)wizard.AcceptButton).PerformClick();

      Assert.Equal(DialogResult.OK, wizard.DialogResult);
      MemSettings s = agent.Settings;
      Assert.Equal(values.Values, new[] { s.DBHost, s.DBPort, s.AdminUsername, s.AdminPassword, s.GeneralUsername, s.GeneralPassword, s.LimitedUsername, s.LimitedPassword, s.MonitorGroup });
      Assert.True(s.AutoCreateOtherUsers);
      Assert.Equal(new[] { "dash-1.local", "18444", "ag", "pw" }, new[] { s.MEMHost, s.MEMPort, s.AgentUsername, s.AgentPassword });
    }
  }

  [Fact]
  public void WarningSignsHoldNext()
  {
    using (var wizard = Installed.ShowPages(Install()))
    {
      ((Button)wizard.AcceptButton).PerformClick();
      var next = (Button)wizard.AcceptButton;
      // Next on the dashboard page starts disabled until a host and a matching pair of passwords
      // are typed.
      Assert.False(next.Enabled);

      Installed.Type(wizard.Page, "hostnameTextBox", "dash.local");
      Installed.Type(wizard.Page, "agentPasswordTextBox", "pw");
      Installed.Type(wizard.Page, "agentPasswordMatchTextBox", "pw");
      Assert.True(next.Enabled);

      // Each row names a box, a value that breaks its rule, and the PictureBox that must then
      // become visible.
      var bad = new[] { new[] { "hostnameTextBox", "dash local", "hostnameErrorSign" }, new[] { "tomcatSSLPortTextBox", "18a", "tomcatSSLPortErrorSign" },
        new[] { "agentNameTextBox", "", "agentNameErrorSign" }, new[] { "agentPasswordMatchTextBox", "pw2", "agentPasswordErrorSign" } };
      foreach (string[] box in bad)
      {
        string good = Installed.Find<TextBox>(wizard.Page, box[0]).Text;
        Installed.Type(wizard.Page, box[0], box[1]);
        Assert.True(Installed.Find<PictureBox>(wizard.Page, box[2]).Visible);
        Assert.False(next.Enabled);
        // Putting the previous text back must enable Next again, so each sign clears on its own.
        Installed.Type(wizard.Page, box[0], good);
        Assert.True(next.Enabled);
      }
    }
  }

  [Fact]
  public void ConfigurationBootstrapsRegistersAndStartsTheServiceAndRemovalUndoesIt()
  {
    var agent = Install();
    MemSettings s = agent.Settings;
    // Quotes, backslashes and spaces check that the values reach the properties files verbatim.
    s.MonitorGroup = "West \"Coast\"\\";
    s.LimitedUsername = "limited";
    s.LimitedPassword = "l pw";
    s.GeneralUsername = "general";
    s.GeneralPassword = "g\"pw";
    s.AdminUsername = "C:\\admin\\";
    s.AdminPassword = "a pw";
    s.AutoCreateOtherUsers = true;

    Assert.True(Program.Configure(agent));

    Assert.Equal(new[] { "agent-user=agent", "agent-password=agent pw", "url=https://dashboard.local:18443" }, Written(agent, "bootstrap.properties"));
    // Expected order: create-connection, host, port, group, then the limited, general and admin
    // users each followed by their password, and last the auto-manage flag.
    Assert.Equal(new[] { "create-connection=true", "host=db.local", "port=3307", "agent-group=West \"Coast\"\\",
      "limited-user=limited", "limited-password=l pw", "general-user=general", "general-password=g\"pw",
      "admin-user=C:\\admin\\", "admin-password=a pw", "auto-manage-extra-users=true" }, Written(agent, "connection.properties"));
    // The service's status and display name are read from its registry key.
    using (RegistryKey service = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Services\MySQLEnterpriseMonitorAgent"))
    {
      Assert.Equal("Running", service.GetValue("Status"));
      Assert.Equal("MySQL Enterprise Monitor Agent", service.GetValue("DisplayName"));
    }

    agent.PreRemove();
    // PostRemove waits on a modal dialog; this timer ticks inside that dialog's message loop and
    // sets Yes on the newest open form so the call can return.
    var answer = new Timer { Interval = 100 };
    answer.Tick += (sender, e) =>
    {
      answer.Stop();
      Application.OpenForms.Cast<Form>().Last().DialogResult = DialogResult.Yes;
    };
    answer.Start();
    agent.PostRemove(PackageStatus.Removed);

    Assert.False(Directory.Exists(agent.InstallDirectory));
    // After removal, the wrapper's //DS// call is expected to exit with 1.
    Assert.Equal(1, RunServiceWrapper("//DS//MySQLEnterpriseMonitorAgent"));
  }

  [Fact]
  public void PasswordsFollowTheirUsersWhenSomeUsersAreLeftEmpty()
  {
    var agent = Install();
    MemSettings s = agent.Settings;
    s.GeneralUsername = "general";
    s.GeneralPassword = "g pw";
    s.AdminUsername = "admin";
    s.AdminPassword = "a pw";
    s.AutoCreateOtherUsers = true;

    Assert.True(Program.Configure(agent));
    // Called for cleanup; the files are read afterwards, so agent/etc must still be there.
    agent.PreRemove();

    // With no limited user and no group, those lines are absent, and so is auto-manage-extra-users
    // even though the flag is true; each remaining password still follows its user.
    Assert.Equal(new[] { "create-connection=true", "host=db.local", "port=3307",
      "general-user=general", "general-password=g pw", "admin-user=admin", "admin-password=a pw" }, Written(agent, "connection.properties"));
  }

  [Fact]
  public void AFailingBootstrapStopsTheConfiguration()
  {
    var agent = Install();
    // An empty agent user makes the bootstrap step fail.
    agent.Settings.AgentUsername = "";
    var errors = new List<string>();
    agent.ErrorReported += errors.Add;

    Assert.False(Program.Configure(agent));

    Assert.Equal(new[] { Resources.MemConfigEventWritingBootstrapPropertiesError }, errors);
    // The failure stops configuration before agent/etc is created.
    Assert.False(Directory.Exists(Path.Combine(agent.InstallDirectory, "agent", "etc")));
  }
}
