// Stand-in for the installer host's core types: the members the plug-ins call, and what the host
// stand-in (stubs/Host) needs to join them. Not the host itself.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Microsoft.Win32;
using WexInstaller.Core.Common;
using WexInstaller.Core.Controllers;
using WexInstaller.Core.Enums;

namespace WexInstaller.Core
{
  public enum PackageArchitecture { X86, X64 }

  public class Product
  {
    public string Id { get; set; }
    public string Name { get; set; }
    public bool IsServerProduct { get; set; }
  }

  public class Package
  {
    public Product Product { get; set; }
    public string Version { get; set; }
    public PackageArchitecture Architecture { get; set; }
    public string InstallDirectory { get; set; }
    public ProductConfigurationController Controller { get; set; }

    public Version NormalizedVersion
    {
      get { return new Version(Version); }
    }

    public string NameWithVersion
    {
      get { return Product.Name + " " + Version; }
    }

    /// <summary>The package's installed key under HKEY_LOCAL_MACHINE.</summary>
    public string RegistryKeyPath
    {
      get { return @"SOFTWARE\WexInstaller\" + Product.Id + " " + Version; }
    }
  }

  public static class ProductManager
  {
    public static List<Package> InstalledPackages = new List<Package>();
  }

  public static class Logger
  {
    public static void LogError(string message) { Console.Error.WriteLine("ERROR: " + message); }
    public static void LogInformation(string message) { Console.Error.WriteLine("INFO: " + message); }
    public static void LogTrace(string message) { Console.Error.WriteLine("TRACE: " + message); }
  }

  public static class Utilities
  {
    public static void DeleteDirectory(string path)
    {
      Directory.Delete(path, true);
    }
  }

  /// <summary>A page of the host's wizard. The host enables Next from NextOk whenever the page
  /// calls UpdateButtons, and moves on only when Next returns true.</summary>
  public class ConfigWizardPage : UserControl
  {
    protected Label captionLabel = new Label { Location = new Point(24, 24), AutoSize = true, Font = new Font("Segoe UI", 14F) };
    protected Label subCaptionLabel = new Label { Location = new Point(24, 66), AutoSize = true };

    public event EventHandler ButtonsUpdated;

    public ConfigWizardPage()
    {
      Size = new Size(560, 480);
      Controls.Add(captionLabel);
      Controls.Add(subCaptionLabel);
    }

    public string Caption
    {
      get { return captionLabel.Text; }
      set { captionLabel.Text = value; }
    }

    public string SubCaption
    {
      get { return subCaptionLabel.Text; }
      set { subCaptionLabel.Text = value; }
    }

    public virtual void Activate() { }
    public virtual bool NextOk() { return true; }
    public virtual bool Next() { return true; }

    protected void UpdateButtons()
    {
      if (ButtonsUpdated != null)
        ButtonsUpdated(this, EventArgs.Empty);
    }
  }
}

namespace WexInstaller.Core.Enums
{
  public enum ConfigState { ConfigurationUnnecessary, OptionsRequired, Installed_Unconfigured }

  public enum PackageStatus { Installed, Removed }
}

namespace WexInstaller.Core.Common
{
  [Serializable]
  public abstract class ControllerSettings
  {
    /// <summary>Applies each property's [DefaultValue], then loads what the package's installed
    /// registry key holds (a null key when there is none).</summary>
    protected ControllerSettings(Package p)
    {
      foreach (var property in GetType().GetProperties())
      {
        var value = (DefaultValueAttribute)Attribute.GetCustomAttribute(property, typeof(DefaultValueAttribute));
        if (value != null)
          property.SetValue(this, value.Value);
      }
      using (RegistryKey key = Registry.LocalMachine.OpenSubKey(p.RegistryKeyPath))
        LoadInstalled(key);
    }

    protected virtual void LoadInstalled(RegistryKey key) { }
  }

  [AttributeUsage(AttributeTargets.Property)]
  public class ControllerSettingAttribute : Attribute
  {
    public ControllerSettingAttribute(string description, string name)
    {
      Description = description;
      Name = name;
    }

    public string Description { get; private set; }
    public string Name { get; private set; }
  }
}

namespace WexInstaller.Core.Controllers
{
  /// <summary>Names the product id whose packages the host configures with this class.</summary>
  [AttributeUsage(AttributeTargets.Class)]
  public class ProductConfigurationAttribute : Attribute
  {
    public ProductConfigurationAttribute(string name, int version)
    {
      Name = name;
      Version = version;
    }

    public string Name { get; private set; }
    public int Version { get; private set; }
  }

  /// <summary>A step of a configuration: it fails when its method returns false or throws. The
  /// weight sizes the step in the host's progress bar, which this stand-in does not have.</summary>
  public class ConfigurationStep
  {
    readonly Func<bool> method;

    public ConfigurationStep(string description, int weight, Action method)
      : this(description, weight, () => { method(); return true; })
    {
    }

    public ConfigurationStep(string description, int weight, Func<bool> method)
    {
      Description = description;
      this.method = method;
    }

    public string Description { get; private set; }

    public bool Execute()
    {
      return method();
    }
  }

  public abstract class ProductConfigurationController
  {
    protected ControllerSettings settings;

    public ConfigState CurrentState { get; set; }
    public Package Package { get; set; }
    public List<ConfigWizardPage> Pages { get; private set; } = new List<ConfigWizardPage>();
    public List<ConfigurationStep> ConfigSteps { get; protected set; } = new List<ConfigurationStep>();

    public string InstallDirectory
    {
      get { return Package.InstallDirectory; }
    }

    public event Action<string> StatusReported;
    public event Action<string> ErrorReported;

    public virtual void Init() { }
    public virtual void SetPages() { }

    /// <summary>Called on removal before the package's files go.</summary>
    public virtual void PreRemove() { }
    public virtual void PostRemove(PackageStatus status) { }

    protected void ReportStatus(string message)
    {
      if (StatusReported != null)
        StatusReported(message);
    }

    protected void ReportError(string message)
    {
      if (ErrorReported != null)
        ErrorReported(message);
    }

    protected bool YesNoConfirm(string message, string caption)
    {
      return MessageBox.Show(message, caption, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes;
    }
  }
}

namespace WexInstaller.Core.Extensions
{
  public static class RegistryKeyExtensions
  {
    /// <summary>The named value converted to T, or T's default when the key lacks it.</summary>
    public static T GetValue<T>(this RegistryKey key, string name)
    {
      object value = key.GetValue(name);
      return value == null ? default(T) : (T)Convert.ChangeType(value, typeof(T));
    }
  }
}
