// Stand-in for the agent's bundled Java runtime running its Bootstrap class
// (agent/java/bin/java.exe ... com.mysql.etools.agent.runtime.Bootstrap --option=value ...).
// It writes the options it was given into <MYSQL_AGENT_HOME>/etc: bootstrap.properties, or
// connection.properties with --create-connection. Each --...-user option takes its password from
// the next line of stdin, written after it as --...-password.
using System;
using System.Collections.Generic;
using System.IO;

static class Bootstrap
{
  static int Main(string[] args)
  {
    string home = null;
    var lines = new List<string>();
    foreach (string arg in args)
    {
      if (arg.StartsWith("-DMYSQL_AGENT_HOME="))
        home = arg.Substring(19);
      if (!arg.StartsWith("--"))
        continue;
      string[] option = arg.Substring(2).Split(new[] { '=' }, 2);
      if (option.Length == 2 && option[1].Length == 0)
        return Fail("--" + option[0] + " has no value");
      lines.Add(option[0] + "=" + (option.Length == 2 ? option[1] : "true"));
      if (option[0].EndsWith("-user"))
      {
        string password = Console.ReadLine();
        if (password == null)
          return Fail("no password on stdin for --" + option[0]);
        lines.Add(option[0].Replace("-user", "-password") + "=" + password);
      }
    }
    bool connection = lines.Contains("create-connection=true");
    foreach (string required in connection ? new[] { "host=", "port=" } : new[] { "agent-user=", "url=" })
      if (!lines.Exists(l => l.StartsWith(required)))
        return Fail("--" + required + " is missing");
    if (string.IsNullOrEmpty(home))
      return Fail("-DMYSQL_AGENT_HOME is missing");
    string file = Path.Combine(home, "etc", connection ? "connection.properties" : "bootstrap.properties");
    Directory.CreateDirectory(Path.GetDirectoryName(file));
    File.WriteAllLines(file, lines);
    Console.WriteLine("Wrote " + file);
    return 0;
  }

  static int Fail(string message)
  {
    Console.Error.WriteLine("Bootstrap: " + message);
    return 1;
  }
}
