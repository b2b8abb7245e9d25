// Stand-in for the installer host program: it loads the plug-in assembly, creates a controller for
// each installed package through its [ProductConfiguration] name, shows the chosen product's pages
// in one window and runs its configuration steps, or (with --remove) its removal hooks.
// Usage: Host.exe <packages file> <product id> [--remove]
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Win32;
using WexInstaller.Core;
using WexInstaller.Core.Controllers;
using WexInstaller.Core.Enums;

namespace WexInstaller.Host
{
  public static class Program
  {
    [STAThread]
    public static int Main(string[] args)
    {
      if (args.Length < 2)
      {
        Console.Error.WriteLine("Usage: Host.exe <packages file> <product id> [--remove]");
        return 2;
      }
      ProductConfigurationController controller = Load(args[0], args[1]);
      // Relative paths among the packages' registry values are read from the file's folder.
      Directory.SetCurrentDirectory(Path.GetDirectoryName(Path.GetFullPath(args[0])));
      if (args.Length > 2 && args[2] == "--remove")
      {
        controller.PreRemove();
        controller.PostRemove(PackageStatus.Removed);
        Console.WriteLine("Removal done.");
        return 0;
      }
      controller.SetPages();
      using (WizardForm wizard = new WizardForm(controller))
        if (wizard.ShowDialog() != DialogResult.OK)
        {
          Console.WriteLine("Configuration cancelled.");
          return 1;
        }
      bool success = Configure(controller);
      Console.WriteLine(success ? "Configuration succeeded." : "Configuration failed.");
      return success ? 0 : 1;
    }

    /// <summary>
    /// Reads the installed packages: a "[product id]" line starts each, followed by "Name = ...",
    /// "Version = ...", "Architecture = X86|X64", "Server = true|false", "InstallDirectory = ..."
    /// (relative to the file) and "Registry.value name = ..." lines for its installed registry key.
    /// Returns the controller of the package whose product id is given, after Init.
    /// </summary>
    public static ProductConfigurationController Load(string file, string productId)
    {
      string folder = Path.GetDirectoryName(Path.GetFullPath(file));
      var registryValues = new Dictionary<Package, Dictionary<string, string>>();
      Package package = null;
      foreach (string line in File.ReadAllLines(file).Select(l => l.Trim()).Where(l => l.Length > 0 && !l.StartsWith("#")))
      {
        if (line.StartsWith("["))
        {
          package = new Package { Product = new Product { Id = line.Trim('[', ']') } };
          registryValues[package] = new Dictionary<string, string>();
          continue;
        }
        string name = line.Substring(0, line.IndexOf('=')).Trim();
        string value = line.Substring(line.IndexOf('=') + 1).Trim();
        if (name == "Name") package.Product.Name = value;
        else if (name == "Version") package.Version = value;
        else if (name == "Architecture") package.Architecture = (PackageArchitecture)Enum.Parse(typeof(PackageArchitecture), value);
        else if (name == "Server") package.Product.IsServerProduct = bool.Parse(value);
        else if (name == "InstallDirectory") package.InstallDirectory = Path.GetFullPath(Path.Combine(folder, value));
        else if (name.StartsWith("Registry.")) registryValues[package][name.Substring(9)] = value;
        else throw new FormatException(file + ": unknown setting " + name);
      }

      Type[] types = Assembly.Load("WexInstaller.Plugins").GetTypes();
      ProductManager.InstalledPackages.Clear();
      foreach (var entry in registryValues)
      {
        Package p = entry.Key;
        Registry.LocalMachine.DeleteSubKeyTree(p.RegistryKeyPath, false);
        using (RegistryKey key = Registry.LocalMachine.CreateSubKey(p.RegistryKeyPath))
          foreach (var value in entry.Value)
            key.SetValue(value.Key, value.Value);
        Type type = types.First(t => t.GetCustomAttributes<ProductConfigurationAttribute>().Any(a => a.Name == p.Product.Id));
        p.Controller = (ProductConfigurationController)Activator.CreateInstance(type);
        p.Controller.Package = p;
        p.Controller.StatusReported += Console.WriteLine;
        p.Controller.ErrorReported += message => Console.WriteLine("Error: " + message);
        ProductManager.InstalledPackages.Add(p);
      }
      foreach (Package p in ProductManager.InstalledPackages)
        p.Controller.Init();
      return ProductManager.InstalledPackages.First(p => p.Product.Id == productId).Controller;
    }

    /// <summary>
    /// Runs the configuration steps in order; the first that returns false or throws ends it.
    /// </summary>
    public static bool Configure(ProductConfigurationController controller)
    {
      foreach (ConfigurationStep step in controller.ConfigSteps)
      {
        Console.WriteLine("== " + step.Description);
        try
        {
          if (!step.Execute())
            return false;
        }
        catch (Exception ex)
        {
          Console.WriteLine("Error: " + ex.Message);
          return false;
        }
      }
      return true;
    }
  }

  /// <summary>
  /// Shows the pages one after the other. A page is shown before its Activate runs; Next (the
  /// form's AcceptButton) is enabled by the page's NextOk and closes the form after the last page.
  /// </summary>
  public class WizardForm : Form
  {
    readonly List<ConfigWizardPage> pages;
    readonly Button nextButton = new Button { Text = "Next >", Bounds = new Rectangle(400, 490, 80, 25) };
    int index = -1;

    public WizardForm(ProductConfigurationController controller)
    {
      pages = controller.Pages;
      Text = controller.Package.NameWithVersion;
      ClientSize = new Size(580, 525);
      Button cancelButton = new Button { Text = "Cancel", Bounds = new Rectangle(490, 490, 80, 25), DialogResult = DialogResult.Cancel };
      nextButton.Click += (sender, e) =>
      {
        if (Page.Next())
          ShowPage(index + 1);
      };
      Controls.Add(nextButton);
      Controls.Add(cancelButton);
      AcceptButton = nextButton;
      CancelButton = cancelButton;
      Shown += (sender, e) => ShowPage(0);
    }

    public ConfigWizardPage Page
    {
      get { return pages[index]; }
    }

    void ShowPage(int next)
    {
      if (next == pages.Count)
      {
        DialogResult = DialogResult.OK;
        Close();
        return;
      }
      if (index >= 0)
        Controls.Remove(Page);
      index = next;
      Controls.Add(Page);
      Page.ButtonsUpdated += (sender, e) =>
      {
        if (sender == Page)
          nextButton.Enabled = Page.NextOk();
      };
      Page.Activate();
      nextButton.Enabled = Page.NextOk();
    }
  }
}
