using System;
using System.IO;
using FenraLia.RuntimeInfo;
using Microsoft.Win32;

namespace FenraLia.Tests
{
  /// <summary>
  /// Starts each test with an empty parameter table and a folder of its own, and removes the
  /// registry keys it made.
  /// </summary>
  public abstract class TestBase : IDisposable
  {
    /// <summary>
    /// IisUtil reads IIS's sites once a process, so every test sees the same IIS 7 with the same
    /// applicationHost.config under a windir of its own.
    /// </summary>
    static TestBase()
    {
      string windir = Path.Combine(Path.GetTempPath(), "fenralia-windir-" + Guid.NewGuid().ToString("N"));
      string config = Path.Combine(windir, "System32", "inetsrv", "config");
      Directory.CreateDirectory(config);
      File.WriteAllText(Path.Combine(config, "applicationHost.config"),
        "<configuration><system.applicationHost>" +
        "<applicationPools><add name=\"DefaultAppPool\" /><add name=\"Shop1AppPool\" /></applicationPools>" +
        "<sites><site name=\"Default Web Site\" id=\"1\" /><site name=\"Shop1\" id=\"5\" /></sites>" +
        "</system.applicationHost></configuration>");
      Environment.SetEnvironmentVariable("windir", windir);
      Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Microsoft\InetStp").SetValue("MajorVersion", 7);
    }

    protected TestBase()
    {
      RuntimeParameters.ParametersTable.Clear();
      this.Folder = Path.Combine(Path.GetTempPath(), "fenralia-" + Guid.NewGuid().ToString("N"));
      Directory.CreateDirectory(this.Folder);
    }

    protected string Folder { get; private set; }

    protected RegistryKey CreateKey(string path)
    {
      return Registry.LocalMachine.CreateSubKey(path);
    }

    public virtual void Dispose()
    {
      RuntimeParameters.ParametersTable.Clear();
      Directory.Delete(this.Folder, true);
    }
  }
}
