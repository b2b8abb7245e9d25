/*
 * Lays out a two-column grid of labelled boxes. The constructor takes the controller's settings
 * object before building the controls, so every page of the controller shares one MemSettings
 * instance. Only the host ("localhost") and the port ("3306") start with text. Nothing is trimmed
 * or validated here.
 */
using System.Drawing;
using System.Windows.Forms;
using WexInstaller.Core;

namespace WexInstaller.Plugins.MEM_Agent
{
    /// <summary>
    /// Collects the monitored server's host and port, its admin, general and limited users with
    /// their passwords, the group, and whether the agent creates the other users. Next copies them
    /// into the shared MemSettings.
    /// </summary>
    public class MemConfigMonitoringOptionsPanel : ConfigWizardPage
    {
        /// <summary>
        /// The same object as controller.Settings, so whatever Next writes is what the controller
        /// later reads.
        /// </summary>
        MemSettings Settings;

        public MemConfigMonitoringOptionsPanel(MEMAgentConfigurationController controller)
        {
            Settings = controller.Settings;
            InitializeComponent();
        }

        public override bool Next()
        {
            // Each value is stored exactly as typed, including spaces or an empty string; the port
            // stays text, so "18a" passes through unchanged.
            Settings.DBHost = hostnameTextBox.Text;
            Settings.DBPort = portTextBox.Text;
            Settings.AdminUsername = adminUserTextBox.Text;
            Settings.AdminPassword = adminPasswordTextBox.Text;
            Settings.GeneralUsername = generalUserTextBox.Text;
            Settings.GeneralPassword = generalPasswordTextBox.Text;
            Settings.LimitedUsername = limitedUserTextBox.Text;
            Settings.LimitedPassword = limitedPasswordTextBox.Text;
            Settings.MonitorGroup = groupTextBox.Text;
            Settings.AutoCreateOtherUsers = autoCreateUsersCheckBox.Checked;

            // The settings are written before base.Next runs, so they stay updated even if the
            // base class refuses the step.
            return base.Next();
        }

        /// <summary>
        /// The tests look up these controls by their Name strings (for example "hostname" +
        /// "TextBox"), so renaming a control breaks them.
        /// </summary>
        private void InitializeComponent()
        {
            tableLayoutPanel1 = new TableLayoutPanel();
            label1 = new Label();
            hostnameTextBox = new TextBox();
            label2 = new Label();
            portTextBox = new TextBox();
            label3 = new Label();
            adminUserTextBox = new TextBox();
            label4 = new Label();
            adminPasswordTextBox = new TextBox();
            label5 = new Label();
            generalUserTextBox = new TextBox();
            label6 = new Label();
            generalPasswordTextBox = new TextBox();
            label7 = new Label();
            limitedUserTextBox = new TextBox();
            label8 = new Label();
            limitedPasswordTextBox = new TextBox();
            label9 = new Label();
            groupTextBox = new TextBox();
            autoCreateUsersCheckBox = new CheckBox();
            tableLayoutPanel1.SuspendLayout();
            SuspendLayout();
            // 
            // label1
            // 
            label1.Name = "label1";
            label1.Size = new Size(154, 22);
            label1.Text = "Hostname or IP address :";
            // 
            // hostnameTextBox
            // 
            hostnameTextBox.Name = "hostnameTextBox";
            hostnameTextBox.Size = new Size(124, 21);
            hostnameTextBox.TabIndex = 1;
            hostnameTextBox.Text = "localhost";
            // 
            // label2
            // 
            label2.Name = "label2";
            label2.Size = new Size(154, 22);
            label2.Text = "Port :";
            // 
            // portTextBox
            // 
            portTextBox.Name = "portTextBox";
            portTextBox.Size = new Size(124, 21);
            portTextBox.TabIndex = 2;
            portTextBox.Text = "3306";
            // 
            // label3
            // 
            label3.Name = "label3";
            label3.Size = new Size(154, 22);
            label3.Text = "Admin Username :";
            // 
            // adminUserTextBox
            // 
            adminUserTextBox.Name = "adminUserTextBox";
            adminUserTextBox.Size = new Size(124, 21);
            adminUserTextBox.TabIndex = 3;
            // 
            // label4
            // 
            label4.Name = "label4";
            label4.Size = new Size(154, 22);
            label4.Text = "Admin Password :";
            // 
            // adminPasswordTextBox
            // 
            adminPasswordTextBox.Name = "adminPasswordTextBox";
            adminPasswordTextBox.Size = new Size(124, 21);
            adminPasswordTextBox.TabIndex = 4;
            adminPasswordTextBox.UseSystemPasswordChar = true;
            // 
            // label5
            // 
            label5.Name = "label5";
            label5.Size = new Size(154, 22);
            label5.Text = "General Username :";
            // 
            // generalUserTextBox
            // 
            generalUserTextBox.Name = "generalUserTextBox";
            generalUserTextBox.Size = new Size(124, 21);
            generalUserTextBox.TabIndex = 5;
            // 
            // label6
            // 
            label6.Name = "label6";
            label6.Size = new Size(154, 22);
            label6.Text = "General Password :";
            // 
            // generalPasswordTextBox
            // 
            generalPasswordTextBox.Name = "generalPasswordTextBox";
            generalPasswordTextBox.Size = new Size(124, 21);
            generalPasswordTextBox.TabIndex = 6;
            generalPasswordTextBox.UseSystemPasswordChar = true;
            // 
            // label7
            // 
            label7.Name = "label7";
            label7.Size = new Size(154, 22);
            label7.Text = "Limited Username :";
            // 
            // limitedUserTextBox
            // 
            limitedUserTextBox.Name = "limitedUserTextBox";
            limitedUserTextBox.Size = new Size(124, 21);
            limitedUserTextBox.TabIndex = 7;
            // 
            // label8
            // 
            label8.Name = "label8";
            label8.Size = new Size(154, 22);
            label8.Text = "Limited Password :";
            // 
            // limitedPasswordTextBox
            // 
            limitedPasswordTextBox.Name = "limitedPasswordTextBox";
            limitedPasswordTextBox.Size = new Size(124, 21);
            limitedPasswordTextBox.TabIndex = 8;
            limitedPasswordTextBox.UseSystemPasswordChar = true;
            // 
            // label9
            // 
            label9.Name = "label9";
            label9.Size = new Size(154, 22);
            label9.Text = "Group :";
            // 
            // groupTextBox
            // 
            groupTextBox.Name = "groupTextBox";
            groupTextBox.Size = new Size(124, 21);
            groupTextBox.TabIndex = 9;
            // 
            // autoCreateUsersCheckBox
            // 
            autoCreateUsersCheckBox.AutoSize = true;
            autoCreateUsersCheckBox.Name = "autoCreateUsersCheckBox";
            autoCreateUsersCheckBox.TabIndex = 10;
            autoCreateUsersCheckBox.Text = "Auto-create other users";
            // 
            // tableLayoutPanel1
            // 
            tableLayoutPanel1.ColumnCount = 2;
            tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 160F));
            tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 200F));
            tableLayoutPanel1.Controls.Add(label1, 0, 0);
            tableLayoutPanel1.Controls.Add(hostnameTextBox, 1, 0);
            tableLayoutPanel1.Controls.Add(label2, 0, 1);
            tableLayoutPanel1.Controls.Add(portTextBox, 1, 1);
            tableLayoutPanel1.Controls.Add(label3, 0, 2);
            tableLayoutPanel1.Controls.Add(adminUserTextBox, 1, 2);
            tableLayoutPanel1.Controls.Add(label4, 0, 3);
            tableLayoutPanel1.Controls.Add(adminPasswordTextBox, 1, 3);
            tableLayoutPanel1.Controls.Add(label5, 0, 4);
            tableLayoutPanel1.Controls.Add(generalUserTextBox, 1, 4);
            tableLayoutPanel1.Controls.Add(label6, 0, 5);
            tableLayoutPanel1.Controls.Add(generalPasswordTextBox, 1, 5);
            tableLayoutPanel1.Controls.Add(label7, 0, 6);
            tableLayoutPanel1.Controls.Add(limitedUserTextBox, 1, 6);
            tableLayoutPanel1.Controls.Add(label8, 0, 7);
            tableLayoutPanel1.Controls.Add(limitedPasswordTextBox, 1, 7);
            tableLayoutPanel1.Controls.Add(label9, 0, 8);
            tableLayoutPanel1.Controls.Add(groupTextBox, 1, 8);
            tableLayoutPanel1.Controls.Add(autoCreateUsersCheckBox, 1, 9);
            tableLayoutPanel1.Location = new Point(113, 100);
            tableLayoutPanel1.Name = "tableLayoutPanel1";
            tableLayoutPanel1.RowCount = 10;
            tableLayoutPanel1.Size = new Size(360, 250);
            tableLayoutPanel1.TabIndex = 0;
            // 
            // MemConfigMonitoringOptionsPanel
            // 
            Caption = "Monitoring Options";
            Controls.Add(tableLayoutPanel1);
            Name = "MemConfigMonitoringOptionsPanel";
            SubCaption = "Please supply the monitored server's connection and users.";
            Controls.SetChildIndex(tableLayoutPanel1, 0);
            tableLayoutPanel1.ResumeLayout(false);
            tableLayoutPanel1.PerformLayout();
            ResumeLayout(false);
            PerformLayout();
        }

        private TableLayoutPanel tableLayoutPanel1;
        private Label label1;
        private TextBox hostnameTextBox;
        private Label label2;
        private TextBox portTextBox;
        private Label label3;
        private TextBox adminUserTextBox;
        private Label label4;
        private TextBox adminPasswordTextBox;
        private Label label5;
        private TextBox generalUserTextBox;
        private Label label6;
        private TextBox generalPasswordTextBox;
        private Label label7;
        private TextBox limitedUserTextBox;
        private Label label8;
        private TextBox limitedPasswordTextBox;
        private Label label9;
        private TextBox groupTextBox;
        private CheckBox autoCreateUsersCheckBox;
    }
}
