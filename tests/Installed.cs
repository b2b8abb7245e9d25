/*
 * Load writes the package text to a temp file and returns the controller that Program.Load gives
 * for one product id. ShowPages builds the wizard and shows it, and Find and Type reach controls
 * by Name. Tests run one at a time because they share the database, the static package list and
 * the open forms.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using WexInstaller.Core;
using WexInstaller.Core.Controllers;
using WexInstaller.Host;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Joins the plug-ins the way the host program does.</summary>
static class Installed
{
  // The MariaDB user that .ci/run creates.
  public const string User = "installer";
  public const string Password = "installer";

  public const string Server = "[server]\nName = MariaDB\nVersion = 10.11.2\nArchitecture = X64\nServer = true\nInstallDirectory = /usr/\nRegistry.Port = 3306\n";

  public static ProductConfigurationController Load(string productId, string packages)
  {
    string file = Path.GetTempFileName();
    File.WriteAllText(file, packages);
    return Program.Load(file, productId);
  }

  public static string NewFolder()
  {
    string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
    Directory.CreateDirectory(folder);
    return folder;
  }

  public static WizardForm ShowPages(ProductConfigurationController controller)
  {
    controller.SetPages();
    WizardForm wizard = new WizardForm(controller);
    wizard.Show();
    // Lets the shown form handle its pending messages before the test reads or types into
    // controls.
    Application.DoEvents();
    return wizard;
  }

  public static T Find<T>(Control page, string name) where T : Control
  {
    // Searches all descendants; Single throws when the name is missing or appears twice, so a
    // renamed control fails loudly.
    return (T)page.Controls.Find(name, true).Single();
  }

  public static void Type(Control page, string name, string text)
  {
    Find<TextBox>(page, name).Text = text;
  }
}
