// Stand-in for Windows' service manager as System.ServiceProcess.ServiceController reaches it
// (Mono's throws NotImplementedException on Linux): the members the plug-ins call. A service is
// registered when its key HKLM\SYSTEM\CurrentControlSet\Services\<name> exists in Mono's registry,
// which also keeps its state. No program is run: starting a service records it as running.
using System.Threading;
using Microsoft.Win32;

namespace System.ServiceProcess
{
  public enum ServiceControllerStatus { Stopped = 1, StartPending, StopPending, Running, ContinuePending, PausePending, Paused }

  public class ServiceController
  {
    readonly string name;

    public ServiceController(string name)
    {
      this.name = name;
    }

    /// <summary>Setting it names only this controller; the registered service keeps its own.</summary>
    public string DisplayName { get; set; }

    public void Start()
    {
      Write("Status", ServiceControllerStatus.Running.ToString());
    }

    /// <summary>Throws a TimeoutException when the service has not reached the status in time.</summary>
    public void WaitForStatus(ServiceControllerStatus desiredStatus, TimeSpan timeout)
    {
      DateTime end = DateTime.UtcNow + timeout;
      while ((string)Read("Status") != desiredStatus.ToString())
      {
        if (DateTime.UtcNow >= end)
          throw new TimeoutException("Time out has expired and the operation has not been completed.");
        Thread.Sleep(250);
      }
    }

    public void Close()
    {
    }

    object Read(string valueName)
    {
      using (RegistryKey key = Open(false))
        return key.GetValue(valueName);
    }

    void Write(string valueName, string value)
    {
      using (RegistryKey key = Open(true))
        key.SetValue(valueName, value);
    }

    RegistryKey Open(bool writable)
    {
      RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Services\" + name, writable);
      if (key == null)
        throw new InvalidOperationException("Service " + name + " was not found on computer '.'.");
      return key;
    }
  }
}
