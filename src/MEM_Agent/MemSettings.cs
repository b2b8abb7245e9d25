/*
 * Every option is a plain auto-property tagged with ControllerSetting, which carries a description
 * and a short lowercase key. All options are strings except the AutoCreateOtherUsers flag, so
 * ports stay text from the page to the written files. The first ten properties come from the
 * monitoring page and the last four from the dashboard page.
 */
using System;
using WexInstaller.Core;
using WexInstaller.Core.Common;

namespace WexInstaller.Plugins.MEM_Agent
{
    /// <summary>
    /// What the two option pages collect: the monitored server and its users, and the dashboard
    /// and agent credentials.
    /// </summary>
    [Serializable]
    public class MemSettings : ControllerSettings
    {
        /// <summary>
        /// Only passes the package to ControllerSettings; strings start as null and the flag as
        /// false until a page or test sets them.
        /// </summary>
        public MemSettings(Package p)
            : base(p)
        {
        }

        [ControllerSetting("Host of the monitored server", "dbhost")]
        public string DBHost { get; set; }

        /// <summary>
        /// Text, not a number: the tests expect it written as typed, so "3307" becomes the line
        /// port=3307.
        /// </summary>
        [ControllerSetting("Port of the monitored server", "dbport")]
        public string DBPort { get; set; }

        [ControllerSetting("Administrative user of the monitored server", "adminuser")]
        public string AdminUsername { get; set; }

        [ControllerSetting("Password of the administrative user", "adminpassword")]
        public string AdminPassword { get; set; }

        [ControllerSetting("General user of the monitored server", "generaluser")]
        public string GeneralUsername { get; set; }

        [ControllerSetting("Password of the general user", "generalpassword")]
        public string GeneralPassword { get; set; }

        [ControllerSetting("Limited user of the monitored server", "limiteduser")]
        public string LimitedUsername { get; set; }

        [ControllerSetting("Password of the limited user", "limitedpassword")]
        public string LimitedPassword { get; set; }

        /// <summary>
        /// In the tests, quotes and backslashes in the group appear verbatim in agent-group=, so no
        /// escaping is applied on the way out.
        /// </summary>
        [ControllerSetting("Group of the monitored server", "group")]
        public string MonitorGroup { get; set; }

        [ControllerSetting("Let the agent create the general and limited users", "autocreateusers")]
        public bool AutoCreateOtherUsers { get; set; }

        [ControllerSetting("Host of the dashboard", "memhost")]
        public string MEMHost { get; set; }

        [ControllerSetting("Tomcat SSL port of the dashboard", "memport")]
        public string MEMPort { get; set; }

        [ControllerSetting("Agent username", "agentuser")]
        public string AgentUsername { get; set; }

        [ControllerSetting("Agent password", "agentpassword")]
        public string AgentPassword { get; set; }
    }
}
