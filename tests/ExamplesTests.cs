/*
 * Drives the examples plug-in against a live database server reached with Installed.User and
 * Installed.Password. Packages come from inline section text, and ProductManager.InstalledPackages
 * is indexed in section order: 0 is the first server and 3 is the agent. Wizard tests work the
 * page through its named controls. Configuration tests write sample SQL into a new temp folder and
 * then query the resulting databases.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Windows.Forms;
using MySqlConnector;
using WexInstaller.Core;
using WexInstaller.Host;
using WexInstaller.Plugins.Examples;
using WexInstaller.Plugins.MEM_Agent;
using WexInstaller.Plugins.Properties;
using WexInstaller.Plugins.Server;
using Xunit;

public class ExamplesTests
{
  /// <summary>
  /// Loads the running server from Installed.Server, a second older X86 server on the same port,
  /// the examples package whose sample folder is set by sampleFolder, and an agent package.
  /// </summary>
  static ExamplesConfigurationController LoadExamples(string sampleFolder)
  {
    return (ExamplesConfigurationController)Installed.Load("examples", Installed.Server +
      "[server]\nName = Old\nVersion = 10.6.1\nArchitecture = X86\nServer = true\nInstallDirectory = /usr/\nRegistry.Port = 3306\n" +
      "[examples]\nName = Examples\nVersion = 10.11.0\nArchitecture = X64\nServer = false\nInstallDirectory = /tmp\n" +
      "Registry.Sample Databases = " + sampleFolder + "\n" +
      "[memagent]\nName = Agent\nVersion = 3.0.0\nArchitecture = X64\nServer = false\nInstallDirectory = /tmp\n");
  }

  [Fact]
  public void InitGivesEachPluginItsSettings()
  {
    var examples = LoadExamples("/samples");

    // Before any page is shown, the settings already hold the root user and the folder from the
    // Registry entry.
    Assert.Equal("root", examples.Settings.Username);
    Assert.Equal("/samples", examples.Settings.SampleDbLocation);
    // Index 3 is the [memagent] section, whose controller must hold the MemSettings subclass.
    Assert.IsType<MemSettings>(((MEMAgentConfigurationController)ProductManager.InstalledPackages[3].Controller).Settings);
  }

  [Fact]
  public void ServerIsRunningOnlyWhereSomethingListens()
  {
    // Port 0 asks the OS for a free port; stopping the listener right away leaves a port on which
    // nothing listens.
    TcpListener listener = TcpListener.Create(0);
    listener.Start();
    int silentPort = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
    listener.Stop();

    var server = (ServerConfigurationController)Installed.Load("server", Installed.Server);
    // True only because the server from Installed.Server is listening on 3306.
    Assert.True(server.IsRunning());
    server.Settings.Port = silentPort;
    Assert.False(server.IsRunning());
  }

  [Fact]
  public void CheckConnectsWithTheTypedCredentials()
  {
    var examples = LoadExamples("/samples");
    using (var wizard = Installed.ShowPages(examples))
    {
      var page = wizard.Page;
      ListView servers = Installed.Find<ListView>(page, "serverList");
      // Single: only one of the two loaded servers may appear in the list.
      ListViewItem item = Assert.Single(servers.Items.Cast<ListViewItem>());
      Assert.Equal(new[] { "MariaDB 10.11.2", "X64", "Running" }, new[] { item.Text, item.SubItems[1].Text, item.SubItems[2].Text });
      Assert.Equal("root", Installed.Find<TextBox>(page, "ExistingUserTextBox").Text);

      // The spaces around the user name are deliberate, because the settings are later expected to
      // hold the user trimmed.
      Installed.Type(page, "ExistingUserTextBox", " " + Installed.User + " ");
      Installed.Type(page, "ExistingRootPasswordTextBox", "wrong");
      Installed.Find<Button>(page, "buttonCheck").PerformClick();
      Assert.Equal(Resources.SamplesConnectionFailed, Installed.Find<Label>(page, "labelResult").Text);
      // The pattern match is false if AcceptButton is not a Button, so the assertion also covers a
      // missing Next.
      Assert.False(wizard.AcceptButton is Button next && next.Enabled);

      // The trailing space is expected to be trimmed from the stored password as well.
      Installed.Type(page, "ExistingRootPasswordTextBox", Installed.Password + " ");
      Installed.Find<Button>(page, "buttonCheck").PerformClick();
      Assert.Equal(Resources.SamplesConnectionSucceeded, Installed.Find<Label>(page, "labelResult").Text);
      ((Button)wizard.AcceptButton).PerformClick();

      Assert.Equal(DialogResult.OK, wizard.DialogResult);
      Assert.Equal(Installed.User, examples.Settings.Username);
      Assert.Equal(Installed.Password, examples.Settings.Password);
      // Accepting binds the examples package to package 0, the listed server.
      Assert.Same(ProductManager.InstalledPackages[0], examples.ServerPackage);
    }
  }

  [Fact]
  public void EditingAfterAPassingCheckWithdrawsNext()
  {
    using (var wizard = Installed.ShowPages(LoadExamples("/samples")))
    {
      Installed.Type(wizard.Page, "ExistingUserTextBox", Installed.User);
      Installed.Type(wizard.Page, "ExistingRootPasswordTextBox", Installed.Password);
      Installed.Find<Button>(wizard.Page, "buttonCheck").PerformClick();
      Assert.True(wizard.AcceptButton is Button next && next.Enabled);

      // Any edit after a passing check must withdraw Next and make NextOk false, so an outdated
      // check cannot be accepted.
      Installed.Type(wizard.Page, "ExistingRootPasswordTextBox", Installed.Password + "x");
      Assert.False(((Button)wizard.AcceptButton).Enabled);
      Assert.False(wizard.Page.NextOk());
    }
  }

  /// <summary>
  /// Creates the subfolder first, because file includes a folder such as "shop/".
  /// </summary>
  static void Sample(string folder, string file, string sql)
  {
    Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(folder, file)));
    File.WriteAllText(Path.Combine(folder, file), sql);
  }

  [Fact]
  public void ConfigurationLoadsEverySampleAndReportsABrokenOne()
  {
    string folder = Installed.NewFolder();
    // The name is in upper case, yet the schema must still run before the data; semicolons inside
    // comments must not split statements.
    Sample(folder, "shop/SHOP-SCHEMA.SQL", "DROP DATABASE IF EXISTS wex_shop;\nCREATE DATABASE wex_shop;\n" +
      "-- a comment; with a semicolon\nCREATE TABLE wex_shop.item (name VARCHAR(40), /* size; */ size INT);\n");
    // Semicolons and quotes inside string literals, and a "#" comment holding a semicolon, must
    // not end a statement.
    Sample(folder, "shop/shop-data.sql", "INSERT INTO wex_shop.item VALUES ('a;b', 1), (\"it's\", 2);\n# done;\n");
    // Both notes and broken contain invalid SQL, yet exactly one error is expected.
    Sample(folder, "notes/notes-data.sql", "THIS IS NOT SQL;");
    Sample(folder, "broken/broken-schema.sql", "CREATE TABLE;");
    // DELIMITER switches the terminator to $$ so that the semicolon inside the trigger body stays
    // part of CREATE TRIGGER; "DELIMITER ;" switches it back.
    Sample(folder, "audit/audit-schema.sql", "DROP DATABASE IF EXISTS wex_audit;\nCREATE DATABASE wex_audit;\nUSE wex_audit;\n" +
      "CREATE TABLE entry (n INT);\nCREATE TABLE log (total INT);\nINSERT INTO log VALUES (0);\n" +
      "DELIMITER $$\nCREATE TRIGGER count_entry AFTER INSERT ON entry FOR EACH ROW\nBEGIN\n  UPDATE log SET total = total + NEW.n;\nEND$$\nDELIMITER ;\n");
    // Run after the schema, each insert fires the trigger: 0 + 2 + 3 gives total 5.
    Sample(folder, "audit/audit-data.sql", "USE wex_audit;\nINSERT INTO entry VALUES (2);\nINSERT INTO entry VALUES (3);\n");
    var examples = LoadExamples(folder);
    examples.Settings.Username = Installed.User;
    examples.Settings.Password = Installed.Password;
    examples.ServerPackage = ProductManager.InstalledPackages[0];
    var errors = new List<string>();
    examples.ErrorReported += errors.Add;

    // Configure still succeeds although one sample failed; the failure is only reported.
    Assert.True(Program.Configure(examples));

    Assert.StartsWith(Resources.ConfigErrorInstallingSampleDatabase.Replace("{0}", ""), Assert.Single(errors));
    using (var connection = new MySqlConnection("Server=localhost;User Id=installer;Password=installer"))
    {
      connection.Open();
      // Ordered by size, 'a;b' (1) comes before "it's" (2), which shows that the literals survived
      // splitting intact.
      Assert.Equal("a;b,it's", new MySqlCommand("SELECT GROUP_CONCAT(name ORDER BY size) FROM wex_shop.item", connection).ExecuteScalar());
      Assert.Equal(5, new MySqlCommand("SELECT total FROM wex_audit.log", connection).ExecuteScalar());
    }
  }

  [Fact]
  public void WrongCredentialsFailTheConfiguration()
  {
    var examples = LoadExamples(Installed.NewFolder());
    examples.Settings.Username = Installed.User;
    examples.Settings.Password = "wrong";
    examples.ServerPackage = ProductManager.InstalledPackages[0];
    var errors = new List<string>();
    examples.ErrorReported += errors.Add;

    // Bad credentials fail before any sample runs, so the connection error is the only one
    // reported.
    Assert.False(Program.Configure(examples));
    Assert.Equal(new[] { Resources.ConfigErrorCouldNotOpenDatabase }, errors);
  }
}
