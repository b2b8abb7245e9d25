/*
 * Configures an installed agent in three steps after a wizard collects host, port and credentials
 * on two panels. The first two steps each run the bundled java.exe with a bootstrap class and
 * extra arguments, and send passwords on standard input. The third step runs memAgent.exe to
 * register a service and then starts that service. On removal the service is unregistered first;
 * afterwards the user is offered deletion of a non-empty install folder. The options panel checks
 * fields as they change and copies them into the shared settings object, which the steps later
 * read.
 */
using System.IO;
using System.Linq;
using Microsoft.Win32;
using System.Windows.Forms;
using System.ServiceProcess;
using System.Collections.Generic;
using System.Text.RegularExpressions;

using System;
using System.Diagnostics;

using WexInstaller.Core;
using WexInstaller.Core.Enums;
using WexInstaller.Core.Controllers;

namespace WexInstaller.Plugins.MEM_Agent
{
    [ProductConfigurationAttribute("memagent", 1)]
    public class MEMAgentConfigurationController : ProductConfigurationController
    {
        #region MEMAgentConfigurationController Constructor
        /// <summary>
        /// Starts as ConfigurationUnnecessary; Init later switches to OptionsRequired. The steps
        /// are listed as bootstrap properties, database connection, then service. Each step pairs a
        /// status text, the value 10 and a delegate that returns false on failure.
        /// </summary>
        public MEMAgentConfigurationController()
        {
            CurrentState = ConfigState.ConfigurationUnnecessary;
            _hostOnlyConfig = true;
            _serviceName = "MySQLEnterpriseMonitorAgent";

            ConfigSteps = new List<ConfigurationStep>()
            {
                new ConfigurationStep(Properties.Resources.MemConfigEventWritingBootstrapPropertiesInfo, 10, ProcessHostOptions),
                new ConfigurationStep(Properties.Resources.MemConfigEventWritingNewUsersInfo, 10, ProcessDatabaseOptions),
                new ConfigurationStep(Properties.Resources.MemConfigEventConfigureServiceInfo, 10, RegisterService)
            };
        }
        #endregion

        private bool _hostOnlyConfig;

        /// <summary>
        /// Used only inside StartService, which closes it in its finally block.
        /// </summary>
        private ServiceController _serviceInstance;
        /// <summary>
        /// Shared by registration (//IS//), removal (//DS//) and StartService, so all three address
        /// the same service.
        /// </summary>
        private string _serviceName;

        /// <summary>
        /// The settings object is built from Package here, so Settings stays null until Init has
        /// run.
        /// </summary>
        public override void Init()
        {
            CurrentState = ConfigState.OptionsRequired;
            //Create the settings object
            settings = new MemSettings(Package);
            base.Init();
        }

        /// <summary>
        /// The as-cast yields null if settings is unset or holds a type other than MemSettings.
        /// </summary>
        public MemSettings Settings
        {
            get { return settings as MemSettings; }
        }

        #region Configuration process methods
        /// <summary>
        /// Clearing first keeps repeated calls from stacking duplicate panels.
        /// </summary>
        public override void SetPages()
        {
            Pages.Clear();
            Pages.Add(new MemConfigMonitoringOptionsPanel(this));
            Pages.Add(new MemConfigEnterpriseMonitorOptionsPanel(this));
        }

        /// <summary>
        /// The service is unregistered before the package's files go.
        /// </summary>
        public override void PreRemove()
        {
            UnregisterService();
        }

        /// <summary>
        /// Deletion happens only when the folder exists, holds at least one entry and the user
        /// answers yes. The status argument is not consulted.
        /// </summary>
        public override void PostRemove(PackageStatus status)
        {
            if (Directory.Exists(InstallDirectory))
                if (Directory.EnumerateFileSystemEntries(InstallDirectory).Any() && YesNoConfirm(string.Format(Properties.Resources.FilesLeftBehind, InstallDirectory), Properties.Resources.RemoveInstallFolderCaption))
                    Utilities.DeleteDirectory(InstallDirectory);
        }

        /// <summary>
        /// Quotes a value for a Windows command line. Backslashes that precede a quote are doubled
        /// and the quote is escaped. Trailing backslashes are also doubled so they cannot escape
        /// the closing quote. Example: C:\dir\ becomes "C:\dir\\" and a"b becomes "a\"b". Null or
        /// empty input is returned as-is, so --port= then has nothing after it.
        /// </summary>
        private static string QuoteArgument(string value)
        {
            if (string.IsNullOrEmpty(value))
                return value;

            string escaped = Regex.Replace(value, @"(\\*)""", @"$1$1\""");
            escaped = Regex.Replace(escaped, @"(\\+)$", "$1$1");
            return "\"" + escaped + "\"";
        }

        /// <summary>
        /// Success means the process started, ran to the end and exited with code 0. Any exception,
        /// such as a missing executable, is logged and gives false. The passed psi is changed in
        /// place. Passwords travel through inputs and not Arguments, so they stay out of the
        /// reported command line.
        /// </summary>
        bool ExecuteExternalProcess(ProcessStartInfo psi, List<string> inputs)
        {
            bool processStatus = false;
            System.Diagnostics.Process p = null;

            try
            {
                psi.RedirectStandardError = true;
                psi.RedirectStandardOutput = true;
                // Standard input is redirected only when there is something to send, and the
                // redirect flag decides whether it is written below.
                psi.RedirectStandardInput = inputs.Count > 0;
                psi.UseShellExecute = false;
                psi.CreateNoWindow = true;
                psi.WindowStyle = ProcessWindowStyle.Hidden;

                ReportStatus(Properties.Resources.MemConfigEventExternalProcessStartMessagePrequelInfo +
                    psi.FileName +
                    psi.Arguments);

                p = new System.Diagnostics.Process();
                p.StartInfo = psi;
                p.OutputDataReceived += new System.Diagnostics.DataReceivedEventHandler
                (
                    delegate(object sender, System.Diagnostics.DataReceivedEventArgs output)
                    {
                        if (output.Data != null)
                            ReportStatus(output.Data);
                    }
                );
                p.ErrorDataReceived += new System.Diagnostics.DataReceivedEventHandler
                (
                    delegate(object sender, System.Diagnostics.DataReceivedEventArgs output)
                    {
                        if (output.Data != null)
                            ReportStatus(output.Data);
                    }
                );
                // The asynchronous reads must start after Start and before input is written. This
                // way the child cannot stall on a full output pipe while we write.
                p.Start();
                p.BeginErrorReadLine();
                p.BeginOutputReadLine();

                if (psi.RedirectStandardInput)
                {
                    var inputProvider = p.StandardInput;

                    foreach (string input in inputs)
                        inputProvider.WriteLine(input);

                    // Closing standard input signals end of input, so a child waiting for more
                    // lines can continue.
                    inputProvider.Flush();
                    inputProvider.Close();
                }

                // The parameterless WaitForExit also waits for the asynchronous output and error
                // readers to drain, so every line has been reported before the exit code is read.
                p.WaitForExit();

                processStatus = p.ExitCode == 0;
            }
            catch (Exception ex)
            {
                Logger.LogError(Properties.Resources.MemConfigEventExternalProcessFailMessagePrequelError +
                                           Environment.NewLine +
                                           ex.Message +
                                           Environment.NewLine);
            }
            finally
            {
                if (p != null)
                    p.Dispose();
            }

            return processStatus;
        }


        /// <summary>
        /// Example: with InstallDirectory C:\x, the executable is C:\x\agent\java\bin\java.exe and
        /// the classpath is C:\x\agent\bin\bootstrap. additionalArguments follow the class name and
        /// already begin with a space.
        /// </summary>
        private bool ProcessAgentBootstrap(string additionalArguments, List<string> inputs)
        {

            var psi = new System.Diagnostics.ProcessStartInfo();

            psi.WorkingDirectory = Path.Combine(InstallDirectory, "agent");
            psi.Arguments = string.Format("-classpath \"{0}\\bin\\bootstrap\" " +
                                          "-DMYSQL_AGENT_HOME=\"{0}\" " +
                                          "-Djava.library.path=\"{0}\\lib\" " +
                                          "com.mysql.etools.agent.runtime.Bootstrap " +
                                          "{1}",
                                        psi.WorkingDirectory,
                                        additionalArguments);
            psi.FileName = Path.Combine(psi.WorkingDirectory,
                                          "java",
                                          "bin",
                                          "java.exe");

            return ExecuteExternalProcess(psi, inputs);

        }

        /// <summary>
        /// argumentsFormat must use {0} for the agent directory; string.Format fills it in. No
        /// input is sent on standard input.
        /// </summary>
        private bool ProcessMemAgentAction(string argumentsFormat)
        {

            var psi = new System.Diagnostics.ProcessStartInfo();

            psi.WorkingDirectory = Path.Combine(InstallDirectory, "agent");
            psi.Arguments = string.Format(argumentsFormat, psi.WorkingDirectory);
            psi.FileName = Path.Combine(psi.WorkingDirectory,
                                          "bin",
                                          "memAgent.exe");

            return ExecuteExternalProcess(psi, new List<string>());

        }

        private bool ProcessHostOptions()
        {
            ReportStatus(Properties.Resources.MemConfigEventWritingBootstrapPropertiesInfo);

            string extraParams = " --agent-user=" + QuoteArgument(Settings.AgentUsername);
            extraParams += " --url=" + QuoteArgument("https://" + Settings.MEMHost + ":" + Settings.MEMPort);

            var inputs = new List<string>();
            inputs.Add(Settings.AgentPassword);

            bool bootstrapStatus = ProcessAgentBootstrap(extraParams, inputs);

            if (!bootstrapStatus)
                ReportError(Properties.Resources.MemConfigEventWritingBootstrapPropertiesError);

            return bootstrapStatus;
        }

        /// <summary>
        /// Host and port are always passed, even when empty. Passwords go on standard input in the
        /// same order as their user arguments: limited, general, admin, each only when its username
        /// is set. Example: with only limited and admin users, the input lines are the limited
        /// password, then the admin password.
        /// </summary>
        private bool ProcessDatabaseOptions()
        {
            ReportStatus(Properties.Resources.MemConfigEventWritingNewUsersInfo);

            string extraParams = " --create-connection --host=" + QuoteArgument(Settings.DBHost) + " --port=" + QuoteArgument(Settings.DBPort);

            var inputs = new List<string>();

            if (!string.IsNullOrEmpty(Settings.MonitorGroup))
                extraParams += " --agent-group=" + QuoteArgument(Settings.MonitorGroup);

            if (!string.IsNullOrEmpty(Settings.LimitedUsername))
            {
                extraParams += " --limited-user=" + QuoteArgument(Settings.LimitedUsername);
                inputs.Add(Settings.LimitedPassword);
            }

            if (!string.IsNullOrEmpty(Settings.GeneralUsername))
            {
                extraParams += " --general-user=" + QuoteArgument(Settings.GeneralUsername);
                inputs.Add(Settings.GeneralPassword);
            }

            if (!string.IsNullOrEmpty(Settings.AdminUsername))
            {
                extraParams += " --admin-user=" + QuoteArgument(Settings.AdminUsername);
                inputs.Add(Settings.AdminPassword);
            }

            // Extra users are auto-managed only when the option is set and both general and
            // limited usernames are present.
            if (Settings.AutoCreateOtherUsers &&
                !string.IsNullOrEmpty(Settings.GeneralUsername) &&
                !string.IsNullOrEmpty(Settings.LimitedUsername))
                extraParams += " --auto-manage-extra-users";

            bool bootstrapStatus = ProcessAgentBootstrap(extraParams, inputs);

            if (!bootstrapStatus)
                ReportError(Properties.Resources.MemConfigEventWritingNewUsersError);

            return bootstrapStatus;
        }

        private bool RegisterService()
        {
            ReportStatus(Properties.Resources.MemConfigEventConfigureServiceInfo);

            // {0} is replaced by the agent directory when ProcessMemAgentAction formats the
            // string, so every path here is under InstallDirectory\agent.
            bool registerStatus = ProcessMemAgentAction("//IS//" + _serviceName +
                        " --Install=\"{0}\\bin\\memAgent.exe\"" +
                        " --DisplayName=\"MySQL Enterprise Monitor Agent\"" +
                        " --Description=\"MySQL Enterprise Agent 3.0\"" +
                        " --Startup=auto" +
                        " --Jvm=\"{0}\\java\\bin\\client\\jvm.dll\"" +
                        " --JvmMs=32" +
                        " --JvmMx=256" +
                        " ++JvmOptions=\"-DMYSQL_AGENT_HOME={0};" +
                                            "-Djava.library.path={0}\\lib;" +
                                            "-XX:+HeapDumpOnOutOfMemoryError;" +
                                            "-XX:HeapDumpPath={0}\\logs\"" +
                        " --Classpath=\"{0}\\bin\\bootstrap\"" +
                        " --StartMode=jvm" +
                        " --StartClass=com.mysql.etools.agent.runtime.Bootstrap" +
                        " --StartMethod=windowsServiceStart" +
                        " ++StartParams=\"--agent-instance-dir={0}\"" +
                        " --StopMode=jvm" +
                        " --StopClass=com.mysql.etools.agent.runtime.Bootstrap" +
                        " --StopMethod=windowsServiceStop" +
                        " ++StopParams=stop" +
                        " --LogLevel=Info" +
                        " --LogPath=\"{0}\\logs\"" +
                        " --StdOutput=auto" +
                        " --StdError=auto");

            // The service is started only after registration succeeded. StartService has no catch,
            // so a start failure or timeout leaves RegisterService as an exception, and its own
            // result is not used.
            if (registerStatus)
                StartService();
            else
                ReportError(Properties.Resources.MemConfigEventConfigureServiceError);

            return registerStatus;
        }

        /// <summary>
        /// PreRemove discards this result.
        /// </summary>
        private bool UnregisterService()
        {
            return ProcessMemAgentAction("//DS//" + _serviceName +
                        " --LogLevel=Info" +
                        " --LogPath=\"{0}\\logs\"" +
                        " --StdOutput=auto" +
                        " --StdError=auto");
        }

        /// <summary>
        /// Starts the service, then waits up to 45 seconds for Running. If it times out or the
        /// start fails, the exception leaves this method and the controller is still closed and the
        /// trace line still written.
        /// </summary>
        private bool StartService()
        {
            bool serviceUpdated = false;

            try
            {
                _serviceInstance = new ServiceController(_serviceName);
                _serviceInstance.Start();
                _serviceInstance.WaitForStatus(ServiceControllerStatus.Running, new TimeSpan(0, 0, 45));
                // Sets only this controller's name; the service's display name is given at
                // registration.
                _serviceInstance.DisplayName = "MySQL Enterprise Monitor Agent";
                serviceUpdated = true;
            }
            finally
            {
                if (_serviceInstance != null)
                    _serviceInstance.Close();
                Logger.LogTrace("Finished attempting service update.");
            }

            return serviceUpdated;
        }
        #endregion
    }

    /// <summary>
    /// Collects the host, port and agent credentials. A visible warning sign next to a field marks
    /// that entry as invalid.
    /// </summary>
    public class MemConfigEnterpriseMonitorOptionsPanel : ConfigWizardPage
    {
        /// <summary>
        /// Controller and settings are captured once in the constructor, and Next writes into this
        /// same settings object.
        /// </summary>
        MEMAgentConfigurationController Controller;
        MemSettings Settings;

        #region Windows Form Designer generated code

        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            label1 = new System.Windows.Forms.Label();
            label2 = new System.Windows.Forms.Label();
            label3 = new System.Windows.Forms.Label();
            label4 = new System.Windows.Forms.Label();
            label5 = new System.Windows.Forms.Label();
            hostnameTextBox = new System.Windows.Forms.TextBox();
            tomcatSSLPortTextBox = new System.Windows.Forms.TextBox();
            agentNameTextBox = new System.Windows.Forms.TextBox();
            agentPasswordTextBox = new System.Windows.Forms.TextBox();
            agentPasswordMatchTextBox = new System.Windows.Forms.TextBox();
            agentPasswordErrorSign = new System.Windows.Forms.PictureBox();
            agentPasswordToolTip = new System.Windows.Forms.ToolTip(components);
            hostnameErrorSign = new System.Windows.Forms.PictureBox();
            tomcatSSLPortErrorSign = new System.Windows.Forms.PictureBox();
            agentNameErrorSign = new System.Windows.Forms.PictureBox();
            hostnameToolTip = new System.Windows.Forms.ToolTip(components);
            tomcatSSLPortToolTip = new System.Windows.Forms.ToolTip(components);
            agentNameToolTip = new System.Windows.Forms.ToolTip(components);
            tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            pictureBox1 = new System.Windows.Forms.PictureBox();
            label6 = new System.Windows.Forms.Label();
            pictureBox3 = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(agentPasswordErrorSign)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(hostnameErrorSign)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(tomcatSSLPortErrorSign)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(agentNameErrorSign)).BeginInit();
            tableLayoutPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(pictureBox1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(pictureBox3)).BeginInit();
            SuspendLayout();
            // 
            // subCaptionLabel
            // 
            subCaptionLabel.Location = new System.Drawing.Point(24, 66);
            subCaptionLabel.Size = new System.Drawing.Size(522, 10);
            subCaptionLabel.Text = "Please supply the Enterprise Monitor options.";
            subCaptionLabel.Visible = false;
            // 
            // label1
            // 
            label1.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            label1.Location = new System.Drawing.Point(3, 0);
            label1.Name = "label1";
            label1.Size = new System.Drawing.Size(154, 22);
            label1.TabIndex = 4;
            label1.Text = "Hostname or IP address :";
            // 
            // label2
            // 
            label2.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            label2.Location = new System.Drawing.Point(3, 22);
            label2.Name = "label2";
            label2.Size = new System.Drawing.Size(154, 22);
            label2.TabIndex = 5;
            label2.Text = "Tomcat SSL Port :";
            // 
            // label3
            // 
            label3.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            label3.Location = new System.Drawing.Point(3, 44);
            label3.Name = "label3";
            label3.Size = new System.Drawing.Size(154, 22);
            label3.TabIndex = 6;
            label3.Text = "Agent Username :";
            // 
            // label4
            // 
            label4.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            label4.Location = new System.Drawing.Point(3, 66);
            label4.Name = "label4";
            label4.Size = new System.Drawing.Size(154, 22);
            label4.TabIndex = 7;
            label4.Text = "Agent Password :";
            // 
            // label5
            // 
            label5.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            label5.Location = new System.Drawing.Point(3, 88);
            label5.Name = "label5";
            label5.Size = new System.Drawing.Size(154, 22);
            label5.TabIndex = 8;
            label5.Text = "Re-enter :";
            // 
            // hostnameTextBox
            // 
            hostnameTextBox.Location = new System.Drawing.Point(163, 3);
            hostnameTextBox.Name = "hostnameTextBox";
            hostnameTextBox.Size = new System.Drawing.Size(124, 21);
            hostnameTextBox.TabIndex = 1;
            hostnameTextBox.TextChanged += new System.EventHandler(hostnameTextBox_TextChanged);
            // 
            // tomcatSSLPortTextBox
            // 
            tomcatSSLPortTextBox.Location = new System.Drawing.Point(163, 25);
            tomcatSSLPortTextBox.Name = "tomcatSSLPortTextBox";
            tomcatSSLPortTextBox.Size = new System.Drawing.Size(124, 21);
            tomcatSSLPortTextBox.TabIndex = 2;
            tomcatSSLPortTextBox.Text = "18443";
            tomcatSSLPortTextBox.TextChanged += new System.EventHandler(tomcatSSLPortTextBox_TextChanged);
            // 
            // agentNameTextBox
            // 
            agentNameTextBox.Location = new System.Drawing.Point(163, 47);
            agentNameTextBox.Name = "agentNameTextBox";
            agentNameTextBox.Size = new System.Drawing.Size(124, 21);
            agentNameTextBox.TabIndex = 3;
            agentNameTextBox.Text = "agent";
            agentNameTextBox.TextChanged += new System.EventHandler(agentNameTextBox_TextChanged);
            // 
            // agentPasswordTextBox
            // 
            agentPasswordTextBox.Location = new System.Drawing.Point(163, 69);
            agentPasswordTextBox.Name = "agentPasswordTextBox";
            agentPasswordTextBox.PasswordChar = '●';
            agentPasswordTextBox.Size = new System.Drawing.Size(124, 21);
            agentPasswordTextBox.TabIndex = 4;
            agentPasswordTextBox.TextChanged += new System.EventHandler(agentPasswordsTextBox_TextChanged);
            // 
            // agentPasswordMatchTextBox
            // 
            agentPasswordMatchTextBox.Location = new System.Drawing.Point(163, 91);
            agentPasswordMatchTextBox.Name = "agentPasswordMatchTextBox";
            agentPasswordMatchTextBox.PasswordChar = '●';
            agentPasswordMatchTextBox.Size = new System.Drawing.Size(124, 21);
            agentPasswordMatchTextBox.TabIndex = 5;
            agentPasswordMatchTextBox.UseSystemPasswordChar = true;
            agentPasswordMatchTextBox.TextChanged += new System.EventHandler(agentPasswordsTextBox_TextChanged);
            // 
            // agentPasswordErrorSign
            // 
            agentPasswordErrorSign.Anchor = System.Windows.Forms.AnchorStyles.None;
            agentPasswordErrorSign.Image = global::WexInstaller.Plugins.Properties.Resources.warning_sign;
            agentPasswordErrorSign.Location = new System.Drawing.Point(298, 69);
            agentPasswordErrorSign.Name = "agentPasswordErrorSign";
            agentPasswordErrorSign.Size = new System.Drawing.Size(16, 16);
            agentPasswordErrorSign.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            agentPasswordErrorSign.TabIndex = 27;
            agentPasswordErrorSign.TabStop = false;
            // 
            // hostnameErrorSign
            // 
            hostnameErrorSign.Anchor = System.Windows.Forms.AnchorStyles.None;
            hostnameErrorSign.Image = global::WexInstaller.Plugins.Properties.Resources.warning_sign;
            hostnameErrorSign.Location = new System.Drawing.Point(298, 3);
            hostnameErrorSign.Name = "hostnameErrorSign";
            hostnameErrorSign.Size = new System.Drawing.Size(16, 16);
            hostnameErrorSign.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            hostnameErrorSign.TabIndex = 29;
            hostnameErrorSign.TabStop = false;
            // 
            // tomcatSSLPortErrorSign
            // 
            tomcatSSLPortErrorSign.Anchor = System.Windows.Forms.AnchorStyles.None;
            tomcatSSLPortErrorSign.Image = global::WexInstaller.Plugins.Properties.Resources.warning_sign;
            tomcatSSLPortErrorSign.Location = new System.Drawing.Point(298, 25);
            tomcatSSLPortErrorSign.Name = "tomcatSSLPortErrorSign";
            tomcatSSLPortErrorSign.Size = new System.Drawing.Size(16, 16);
            tomcatSSLPortErrorSign.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            tomcatSSLPortErrorSign.TabIndex = 30;
            tomcatSSLPortErrorSign.TabStop = false;
            tomcatSSLPortErrorSign.Visible = false;
            // 
            // agentNameErrorSign
            // 
            agentNameErrorSign.Anchor = System.Windows.Forms.AnchorStyles.None;
            agentNameErrorSign.Image = global::WexInstaller.Plugins.Properties.Resources.warning_sign;
            agentNameErrorSign.Location = new System.Drawing.Point(298, 47);
            agentNameErrorSign.Name = "agentNameErrorSign";
            agentNameErrorSign.Size = new System.Drawing.Size(16, 16);
            agentNameErrorSign.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            agentNameErrorSign.TabIndex = 31;
            agentNameErrorSign.TabStop = false;
            agentNameErrorSign.Visible = false;
            // 
            // tableLayoutPanel1
            // 
            tableLayoutPanel1.ColumnCount = 3;
            tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 160F));
            tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 130F));
            tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 32F));
            tableLayoutPanel1.Controls.Add(label1, 0, 0);
            tableLayoutPanel1.Controls.Add(agentPasswordMatchTextBox, 1, 4);
            tableLayoutPanel1.Controls.Add(agentPasswordErrorSign, 2, 3);
            tableLayoutPanel1.Controls.Add(label5, 0, 4);
            tableLayoutPanel1.Controls.Add(agentNameErrorSign, 2, 2);
            tableLayoutPanel1.Controls.Add(hostnameTextBox, 1, 0);
            tableLayoutPanel1.Controls.Add(agentPasswordTextBox, 1, 3);
            tableLayoutPanel1.Controls.Add(tomcatSSLPortErrorSign, 2, 1);
            tableLayoutPanel1.Controls.Add(hostnameErrorSign, 2, 0);
            tableLayoutPanel1.Controls.Add(label4, 0, 3);
            tableLayoutPanel1.Controls.Add(label2, 0, 1);
            tableLayoutPanel1.Controls.Add(agentNameTextBox, 1, 2);
            tableLayoutPanel1.Controls.Add(tomcatSSLPortTextBox, 1, 1);
            tableLayoutPanel1.Controls.Add(label3, 0, 2);
            tableLayoutPanel1.Location = new System.Drawing.Point(113, 112);
            tableLayoutPanel1.Name = "tableLayoutPanel1";
            tableLayoutPanel1.RowCount = 5;
            tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 22F));
            tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 22F));
            tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 22F));
            tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 22F));
            tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 22F));
            tableLayoutPanel1.Size = new System.Drawing.Size(322, 117);
            tableLayoutPanel1.TabIndex = 32;
            // 
            // pictureBox1
            // 
            pictureBox1.Image = global::WexInstaller.Plugins.Properties.Resources.Server_Reflection;
            pictureBox1.Location = new System.Drawing.Point(45, 112);
            pictureBox1.Name = "pictureBox1";
            pictureBox1.Size = new System.Drawing.Size(59, 63);
            pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            pictureBox1.TabIndex = 33;
            pictureBox1.TabStop = false;
            // 
            // label6
            // 
            label6.AutoSize = true;
            label6.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold);
            label6.Location = new System.Drawing.Point(35, 85);
            label6.Name = "label6";
            label6.Size = new System.Drawing.Size(110, 13);
            label6.TabIndex = 34;
            label6.Text = "Dashboard Details";
            // 
            // pictureBox3
            // 
            pictureBox3.Image = global::WexInstaller.Plugins.Properties.Resources.fading_divider;
            pictureBox3.Location = new System.Drawing.Point(25, 235);
            pictureBox3.Name = "pictureBox3";
            pictureBox3.Size = new System.Drawing.Size(520, 15);
            pictureBox3.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            pictureBox3.TabIndex = 48;
            pictureBox3.TabStop = false;
            // 
            // MemConfigEnterpriseMonitorOptionsPanel
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            Controls.Add(pictureBox3);
            Controls.Add(label6);
            Controls.Add(pictureBox1);
            Controls.Add(tableLayoutPanel1);
            Name = "MemConfigEnterpriseMonitorOptionsPanel";
            SubCaption = "Please supply the Enterprise Monitor options.";
            Controls.SetChildIndex(captionLabel, 0);
            Controls.SetChildIndex(subCaptionLabel, 0);
            Controls.SetChildIndex(tableLayoutPanel1, 0);
            Controls.SetChildIndex(pictureBox1, 0);
            Controls.SetChildIndex(label6, 0);
            Controls.SetChildIndex(pictureBox3, 0);
            ((System.ComponentModel.ISupportInitialize)(agentPasswordErrorSign)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(hostnameErrorSign)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(tomcatSSLPortErrorSign)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(agentNameErrorSign)).EndInit();
            tableLayoutPanel1.ResumeLayout(false);
            tableLayoutPanel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(pictureBox1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(pictureBox3)).EndInit();
            ResumeLayout(false);
            PerformLayout();

        }
        #endregion
        #endregion

        /// <summary>
        /// InitializeComponent must run before CheckPasswords, which reads the text boxes. The
        /// designer sets the port and agent defaults before attaching handlers, so those handlers
        /// do not fire for the defaults; their signs start hidden instead. The hostname sign starts
        /// visible, so an empty host blocks Next until text is typed.
        /// </summary>
        public MemConfigEnterpriseMonitorOptionsPanel(MEMAgentConfigurationController controller)
        {
            this.Controller = controller;
            this.Settings = Controller.Settings;

            InitializeComponent();

            // Run once here because no TextChanged event has fired yet. With both password boxes
            // empty, the sign shows and Next stays blocked.
            CheckPasswords();

            Caption = Properties.Resources.MemConfigEnterpriseMonitorOptionsCaption;
            hostnameToolTip.SetToolTip(hostnameErrorSign, Properties.Resources.MemConfigEnterpriseMonitorOptionsHostnameTip);
            tomcatSSLPortToolTip.SetToolTip(tomcatSSLPortErrorSign, Properties.Resources.MemConfigEnterpriseMonitorOptionsTomcatSSLTip);
            agentNameToolTip.SetToolTip(agentNameErrorSign, Properties.Resources.MemConfigEnterpriseMonitorOptionsAgentNameTip);
            agentPasswordToolTip.SetToolTip(agentPasswordErrorSign, Properties.Resources.MemConfigEnterpriseMonitorOptionsAgentPasswordTip);
        }

        /// <summary>
        /// Values are copied unchanged. Next is allowed only while no warning sign shows, so an
        /// invalid or mismatched entry does not reach the settings.
        /// </summary>
        public override bool Next()
        {
            Settings.AgentUsername = agentNameTextBox.Text;
            Settings.AgentPassword = agentPasswordTextBox.Text;
            Settings.MEMHost = hostnameTextBox.Text;
            Settings.MEMPort = tomcatSSLPortTextBox.Text;

            return base.Next();
        }

        /// <summary>
        /// The sign shows for an empty password or any mismatch. Example: "abc" against "abd" shows
        /// it, and "abc" against "abc" hides it.
        /// </summary>
        private void CheckPasswords()
        {
            var agentPassword = agentPasswordTextBox.Text;
            var agentPasswordMatch = agentPasswordMatchTextBox.Text;

            agentPasswordErrorSign.Visible = (agentPassword.Length < 1 ||
                                                agentPassword != agentPasswordMatch);

            UpdateNextButton();
        }

        /// <summary>
        /// Every validator ends here so the buttons refresh after a sign changes.
        /// </summary>
        private void UpdateNextButton()
        {
            UpdateButtons();
        }

        /// <summary>
        /// Allowed only when all four warning signs are hidden.
        /// </summary>
        public override bool NextOk()
        {
            return !hostnameErrorSign.Visible && !tomcatSSLPortErrorSign.Visible &&
                   !agentNameErrorSign.Visible && !agentPasswordErrorSign.Visible;
        }

        private void agentPasswordsTextBox_TextChanged(object sender, EventArgs e)
        {
            CheckPasswords();
        }

        private void hostnameTextBox_TextChanged(object sender, EventArgs e)
        {
            // Accepts one or more letters, digits, hyphens and dots, such as db-1.example or an
            // IPv4 address. Empty text, spaces, underscores and colons fail.
            hostnameErrorSign.Visible = !(new Regex(@"^[A-Za-z0-9-.]+$")).Match(hostnameTextBox.Text).Success;
            UpdateNextButton();
        }

        private void tomcatSSLPortTextBox_TextChanged(object sender, EventArgs e)
        {
            // Digits only, with no range check: 99999 passes and empty text fails.
            tomcatSSLPortErrorSign.Visible = !(new Regex(@"^\d+$")).Match(tomcatSSLPortTextBox.Text).Success;
            UpdateNextButton();
        }

        private void agentNameTextBox_TextChanged(object sender, EventArgs e)
        {
            // Any non-empty name is accepted.
            agentNameErrorSign.Visible = string.IsNullOrEmpty(agentNameTextBox.Text);
            UpdateNextButton();
        }

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.TextBox hostnameTextBox;
        private System.Windows.Forms.TextBox tomcatSSLPortTextBox;
        private System.Windows.Forms.TextBox agentNameTextBox;
        private System.Windows.Forms.TextBox agentPasswordTextBox;
        private System.Windows.Forms.TextBox agentPasswordMatchTextBox;
        /// <summary>
        /// The Visible state of this sign and the three others is the validation state that NextOk
        /// reads.
        /// </summary>
        private System.Windows.Forms.PictureBox agentPasswordErrorSign;
        private System.Windows.Forms.ToolTip agentPasswordToolTip;
        private System.Windows.Forms.PictureBox hostnameErrorSign;
        private System.Windows.Forms.PictureBox tomcatSSLPortErrorSign;
        private System.Windows.Forms.PictureBox agentNameErrorSign;
        private System.Windows.Forms.ToolTip hostnameToolTip;
        private System.Windows.Forms.ToolTip tomcatSSLPortToolTip;
        private System.Windows.Forms.ToolTip agentNameToolTip;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.PictureBox pictureBox3;
    }
}
