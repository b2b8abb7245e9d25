/*
 * Wizard page where the user picks an installed server whose major and minor version match the
 * examples package, then checks credentials by opening a connection to it. credsOk gates NextOk.
 * Changing the selection or either text box clears it and hides the result panel, so the page can
 * only advance after a fresh successful check. A successful check stores the chosen package in
 * controller.ServerPackage, and Next copies the trimmed credentials into the controller's
 * settings.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using WexInstaller.Core;
using MySql.Data.MySqlClient;
using WexInstaller.Core.Controllers;
using WexInstaller.Plugins.Server;
using WexInstaller.Plugins.Properties;

namespace WexInstaller.Plugins.Examples
{
  public class ServerAccessPanel : ConfigWizardPage
  {
    ExamplesConfigurationController controller = null;

    /// <summary>
    /// True only after the most recent Check opened a connection and nothing has changed since.
    /// </summary>
    bool credsOk;

    private IContainer components = null;
    private TextBox ExistingUserTextBox;
    private Label upgradePasswordLabel;
    private Label upgradeUserNameLabel;
    private TextBox ExistingRootPasswordTextBox;
    private ListView serverList;
    private ColumnHeader columnHeader1;
    private ColumnHeader columnHeader2;
    private ColumnHeader columnHeader3;
    private Label label2;
    private Label AskingCredentialsLabel;
    private Button buttonCheck;
    private Panel panelResults;
    private Label labelResult;
    private PictureBox pictureBoxResult;
    private Label CredentialsProvidedLabel;

    public ServerAccessPanel(ExamplesConfigurationController contr)
    {
      InitializeComponent();
      controller = contr;
      credsOk = false;
      panelResults.Visible = false;
    }

    /// <summary>
    /// Only major and minor versions are compared: examples 5.5.x lists servers 5.5.y but not
    /// 5.6.y. The Status column shows whether the server is running when the list is built.
    /// </summary>
    private void LoadCompatibleServers()
    {
      List<Package> packages = ProductManager.InstalledPackages.Where(p => p.Product.IsServerProduct).ToList();

      serverList.Items.Clear();
      foreach (var package in packages)
      {
        if (package.NormalizedVersion.Major == controller.Package.NormalizedVersion.Major &&
          package.NormalizedVersion.Minor == controller.Package.NormalizedVersion.Minor)
        {
          ListViewItem item = serverList.Items.Add(package.NameWithVersion);
          item.Tag = package;
          item.SubItems.Add(package.Architecture.ToString());
          var config = package.Controller as ServerConfigurationController;
          // Assumes every server package's controller is a ServerConfigurationController.
          item.SubItems.Add(config.IsRunning() ? "Running" : "Stopped");
        }
      }
    }

    /// <summary>
    /// Selecting the first item lets the selection handler prefill the credentials. With no
    /// servers, Check is disabled and NextOk stays false.
    /// </summary>
    public override void Activate()
    {
      base.Activate();
      LoadCompatibleServers();

      if (serverList.Items.Count == 0)
      {
        MessageBox.Show(Resources.NoCompatibleServers, Resources.AppName, MessageBoxButtons.OK, MessageBoxIcon.Error);
        buttonCheck.Enabled = false;
        panelResults.Visible = false;
      }
      else
      {
        serverList.Items[0].Selected = true; 
      }
    }

    /// <summary>
    /// With a single server no selection is required, matching how buttonCheck_Click picks index 0.
    /// </summary>
    public override bool NextOk()
    {
      if (serverList.Items.Count == 0)
        return false;

      if (serverList.Items.Count > 1 && serverList.SelectedItems.Count != 1)
        return false;

      if (!credsOk)
        return false;

      return true;
    }

    public override bool Next()
    {
      controller.Settings.Username = ExistingUserTextBox.Text.Trim();
      controller.Settings.Password = ExistingRootPasswordTextBox.Text.Trim();
      return base.Next();
    }

    private void buttonCheck_Click(object sender, EventArgs e)
    {
      credsOk = false;
      panelResults.Visible = false;
      // With one server its row is used even if unselected; otherwise the single selected row is
      // used, since MultiSelect is off.
      var index = serverList.Items.Count == 1 ? 0 : serverList.SelectedItems[0].Index;
      Package package = serverList.Items[index].Tag as Package;

      ServerConfigurationController controller = package.Controller as ServerConfigurationController;
      // User and password are trimmed here and in Next alike, so the stored credentials are the
      // checked ones.
      string user = ExistingUserTextBox.Text.Trim();
      string password = ExistingRootPasswordTextBox.Text.Trim();

      string connStr = controller.GetConnectionString(user, password, false);

      using (MySqlConnection conn = new MySqlConnection(connStr))
      {
        try
        {
          conn.Open();
          // ServerPackage is assigned only on a successful Open, so it always names the server the
          // credentials were checked against.
          credsOk = true;
          this.controller.ServerPackage = package;
          UpdateButtons();
        }
        catch (Exception)
        {
          // Do nothing, we display a message stating it failed.
        }
        pictureBoxResult.Image = credsOk ? Resources.MySQLInstallerConfig_Done : Resources.MySQLInstallerConfig_Error;
        labelResult.Text = credsOk ? Resources.SamplesConnectionSucceeded : Resources.SamplesConnectionFailed;
        panelResults.Visible = true;
        UpdateButtons();
      }
    }

    private void serverList_SelectedIndexChanged(object sender, EventArgs e)
    {
      // With several servers and nothing selected, there is no target to check, so the check
      // result is cleared.
      buttonCheck.Enabled = serverList.Items.Count == 1 || serverList.SelectedItems.Count > 0;

      if (serverList.Items.Count != 1 && serverList.SelectedItems.Count == 0)
      {
        credsOk = false;
        panelResults.Visible = false;
        UpdateButtons();
        return;
      }

      var index = serverList.Items.Count == 1 ? 0 : serverList.SelectedItems[0].Index;
      Package package = serverList.Items[index].Tag as Package;
      ServerConfigurationController controller = package.Controller as ServerConfigurationController;
      ExistingRootPasswordTextBox.Text = controller.Settings.ExistingRootPassword;
      // If the server configuration holds a root password, "root" and that password are prefilled;
      // otherwise the examples settings' user name is used. Setting these texts also fires
      // TextBox_TextChanged.
      ExistingUserTextBox.Text = string.IsNullOrEmpty(controller.Settings.ExistingRootPassword) ? this.controller.Settings.Username : "root";
      CredentialsProvidedLabel.Visible = !string.IsNullOrEmpty(controller.Settings.ExistingRootPassword);
      credsOk = false;
      panelResults.Visible = false;
      UpdateButtons();
    }

    /// <summary>
    /// Shared by both text boxes: any edit invalidates the previous check.
    /// </summary>
    private void TextBox_TextChanged(object sender, EventArgs e)
    {
      credsOk = false;
      panelResults.Visible = false;
      UpdateButtons();
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing && components != null)
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// Creates and places the controls and wires the selection, text and Check handlers; the result
    /// panel starts hidden.
    /// </summary>
    private void InitializeComponent()
    {
      ExistingUserTextBox = new TextBox();
      upgradePasswordLabel = new Label();
      upgradeUserNameLabel = new Label();
      ExistingRootPasswordTextBox = new TextBox();
      serverList = new ListView();
      columnHeader1 = new ColumnHeader();
      columnHeader2 = new ColumnHeader();
      columnHeader3 = new ColumnHeader();
      label2 = new Label();
      AskingCredentialsLabel = new Label();
      buttonCheck = new Button();
      panelResults = new Panel();
      labelResult = new Label();
      pictureBoxResult = new PictureBox();
      CredentialsProvidedLabel = new Label();
      panelResults.SuspendLayout();
      ((ISupportInitialize)pictureBoxResult).BeginInit();
      SuspendLayout();
      // 
      // subCaptionLabel
      // 
      subCaptionLabel.Location = new Point(25, 66);
      subCaptionLabel.Size = new Size(521, 18);
      subCaptionLabel.Text = "Identify and connect to the target MySQL server.";
      subCaptionLabel.Visible = false;
      // 
      // captionLabel
      // 
      captionLabel.Size = new Size(166, 25);
      captionLabel.Text = "Connect To Server";
      // 
      // ExistingUserTextBox
      // 
      ExistingUserTextBox.Location = new Point(95, 375);
      ExistingUserTextBox.Name = "ExistingUserTextBox";
      ExistingUserTextBox.Size = new Size(174, 22);
      ExistingUserTextBox.TabIndex = 0;
      ExistingUserTextBox.TextChanged += new EventHandler(TextBox_TextChanged);
      // 
      // upgradePasswordLabel
      // 
      upgradePasswordLabel.AutoSize = true;
      upgradePasswordLabel.Location = new Point(30, 408);
      upgradePasswordLabel.Name = "upgradePasswordLabel";
      upgradePasswordLabel.Size = new Size(59, 13);
      upgradePasswordLabel.TabIndex = 21;
      upgradePasswordLabel.Text = "Password:";
      // 
      // upgradeUserNameLabel
      // 
      upgradeUserNameLabel.AutoSize = true;
      upgradeUserNameLabel.Location = new Point(30, 378);
      upgradeUserNameLabel.Name = "upgradeUserNameLabel";
      upgradeUserNameLabel.Size = new Size(33, 13);
      upgradeUserNameLabel.TabIndex = 20;
      upgradeUserNameLabel.Text = "User:";
      // 
      // ExistingRootPasswordTextBox
      // 
      ExistingRootPasswordTextBox.Location = new Point(95, 405);
      ExistingRootPasswordTextBox.Name = "ExistingRootPasswordTextBox";
      ExistingRootPasswordTextBox.PasswordChar = '*';
      ExistingRootPasswordTextBox.Size = new Size(174, 22);
      ExistingRootPasswordTextBox.TabIndex = 2;
      ExistingRootPasswordTextBox.UseSystemPasswordChar = true;
      ExistingRootPasswordTextBox.TextChanged += new EventHandler(TextBox_TextChanged);
      // 
      // serverList
      // 
      serverList.Columns.AddRange(new ColumnHeader[] { columnHeader1, columnHeader2, columnHeader3 });
      serverList.FullRowSelect = true;
      serverList.HeaderStyle = ColumnHeaderStyle.Nonclickable;
      serverList.HideSelection = false;
      serverList.Location = new Point(30, 126);
      serverList.MultiSelect = false;
      serverList.Name = "serverList";
      serverList.ShowGroups = false;
      serverList.Size = new Size(500, 170);
      serverList.TabIndex = 25;
      serverList.UseCompatibleStateImageBehavior = false;
      serverList.View = View.Details;
      serverList.SelectedIndexChanged += new EventHandler(serverList_SelectedIndexChanged);
      // 
      // columnHeader1
      // 
      columnHeader1.Text = "Server";
      columnHeader1.Width = 200;
      // 
      // columnHeader2
      // 
      columnHeader2.Text = "Architecture";
      columnHeader2.Width = 116;
      // 
      // columnHeader3
      // 
      columnHeader3.Text = "Status";
      columnHeader3.Width = 80;
      // 
      // label2
      // 
      label2.AutoSize = true;
      label2.Font = new Font("Segoe UI", 9F);
      label2.ForeColor = Color.FromArgb(102, 102, 102);
      label2.Location = new Point(30, 108);
      label2.Name = "label2";
      label2.Size = new Size(415, 15);
      label2.TabIndex = 26;
      label2.Text = "Here are the compatible servers installed.  If more than one, please select one.";
      // 
      // AskingCredentialsLabel
      // 
      AskingCredentialsLabel.Font = new Font("Segoe UI", 9F);
      AskingCredentialsLabel.ForeColor = Color.FromArgb(102, 102, 102);
      AskingCredentialsLabel.Location = new Point(30, 334);
      AskingCredentialsLabel.Name = "AskingCredentialsLabel";
      AskingCredentialsLabel.Size = new Size(500, 35);
      AskingCredentialsLabel.TabIndex = 28;
      AskingCredentialsLabel.Text = "Now give us the credentials we should use (needs to have root privileges).  Click check to make sure they work.";
      // 
      // buttonCheck
      // 
      buttonCheck.Location = new Point(95, 438);
      buttonCheck.Name = "buttonCheck";
      buttonCheck.Size = new Size(75, 23);
      buttonCheck.TabIndex = 29;
      buttonCheck.Text = "Check";
      buttonCheck.UseVisualStyleBackColor = true;
      buttonCheck.Click += new EventHandler(buttonCheck_Click);
      // 
      // panelResults
      // 
      panelResults.Controls.Add(labelResult);
      panelResults.Controls.Add(pictureBoxResult);
      panelResults.Location = new Point(176, 438);
      panelResults.Name = "panelResults";
      panelResults.Size = new Size(283, 23);
      panelResults.TabIndex = 30;
      panelResults.Visible = false;
      // 
      // labelResult
      // 
      labelResult.AutoSize = true;
      labelResult.Location = new Point(25, 5);
      labelResult.Name = "labelResult";
      labelResult.Size = new Size(38, 13);
      labelResult.TabIndex = 18;
      labelResult.Text = "label1";
      // 
      // pictureBoxResult
      // 
      pictureBoxResult.Image = Resources.MySQLInstallerConfig_Done;
      pictureBoxResult.Location = new Point(4, 2);
      pictureBoxResult.Name = "pictureBoxResult";
      pictureBoxResult.Size = new Size(16, 16);
      pictureBoxResult.SizeMode = PictureBoxSizeMode.AutoSize;
      pictureBoxResult.TabIndex = 17;
      pictureBoxResult.TabStop = false;
      // 
      // CredentialsProvidedLabel
      // 
      CredentialsProvidedLabel.Font = new Font("Segoe UI", 9F);
      CredentialsProvidedLabel.ForeColor = Color.FromArgb(102, 102, 102);
      CredentialsProvidedLabel.Location = new Point(275, 375);
      CredentialsProvidedLabel.Name = "CredentialsProvidedLabel";
      CredentialsProvidedLabel.Size = new Size(255, 46);
      CredentialsProvidedLabel.TabIndex = 31;
      CredentialsProvidedLabel.Text = "Credentials provided in Server configuration";
      // 
      // ServerAccessPanel
      // 
      AutoScaleMode = AutoScaleMode.None;
      Caption = "Connect To Server";
      Controls.Add(CredentialsProvidedLabel);
      Controls.Add(panelResults);
      Controls.Add(buttonCheck);
      Controls.Add(AskingCredentialsLabel);
      Controls.Add(label2);
      Controls.Add(serverList);
      Controls.Add(ExistingUserTextBox);
      Controls.Add(upgradePasswordLabel);
      Controls.Add(upgradeUserNameLabel);
      Controls.Add(ExistingRootPasswordTextBox);
      Name = "ServerAccessPanel";
      SubCaption = "Identify and connect to the target MySQL server.";
      Controls.SetChildIndex(captionLabel, 0);
      Controls.SetChildIndex(subCaptionLabel, 0);
      Controls.SetChildIndex(ExistingRootPasswordTextBox, 0);
      Controls.SetChildIndex(upgradeUserNameLabel, 0);
      Controls.SetChildIndex(upgradePasswordLabel, 0);
      Controls.SetChildIndex(ExistingUserTextBox, 0);
      Controls.SetChildIndex(serverList, 0);
      Controls.SetChildIndex(label2, 0);
      Controls.SetChildIndex(AskingCredentialsLabel, 0);
      Controls.SetChildIndex(buttonCheck, 0);
      Controls.SetChildIndex(panelResults, 0);
      Controls.SetChildIndex(CredentialsProvidedLabel, 0);
      panelResults.ResumeLayout(false);
      panelResults.PerformLayout();
      ((ISupportInitialize)pictureBoxResult).EndInit();
      ResumeLayout(false);
      PerformLayout();
    }
  }
}
