// Stand-in for the agent's Windows service wrapper (agent/bin/memAgent.exe).
// "//IS//name --Option=value ++Option=value ..." registers the service: its key
// HKLM\SYSTEM\CurrentControlSet\Services\<name> in Mono's registry holds the options ("++" adds to
// a value with ";"). "//DS//name" removes the key; an unknown service exits with 1.
using System;
using Microsoft.Win32;

static class MemAgent
{
  static int Main(string[] args)
  {
    string command = args.Length > 0 && args[0].Length > 6 ? args[0].Substring(0, 6) : "";
    if (command != "//IS//" && command != "//DS//")
    {
      Console.Error.WriteLine("memAgent: usage: //IS//name [options] | //DS//name [options]");
      return 2;
    }
    string name = args[0].Substring(6);
    string path = @"SYSTEM\CurrentControlSet\Services\" + name;
    bool registered = Registry.LocalMachine.OpenSubKey(path) != null;
    if (registered)
      Registry.LocalMachine.DeleteSubKeyTree(path);
    if (command == "//DS//")
    {
      Console.WriteLine(registered ? "Removed service " + name : "memAgent: no service " + name);
      return registered ? 0 : 1;
    }
    using (RegistryKey key = Registry.LocalMachine.CreateSubKey(path))
      for (int i = 1; i < args.Length; i++)
      {
        string[] option = args[i].Substring(2).Split(new[] { '=' }, 2);
        object old = key.GetValue(option[0]);
        key.SetValue(option[0], args[i].StartsWith("++") && old != null ? old + ";" + option[1] : option[1]);
      }
    Console.WriteLine("Installed service " + name);
    return 0;
  }
}
