/*
 * Installs or removes the running executable as an auto-start Windows service by shelling out to
 * sc, driven by command-line switches. Run parses the switches into two flags, then installs, then
 * uninstalls, so passing both switches does both in that order. Each sc step waits up to five
 * minutes. Failures are printed to the console and exceptions are swallowed, so Run's result only
 * says whether a switch was seen.
 */
using System.Diagnostics;

namespace App.Authentication;

public class ServiceInstaller
{
    public bool Run(string[] args)
    {
        // Matching is exact and case-sensitive, and unknown arguments are ignored; e.g. {"-u",
        // "/INSTALL"} sets only the uninstall flag, and Run returns true.
        ParseArguments(args);
        if (_install)
        {
            Install();
        }

        if (_uninstall)
        {
            Uninstall();
        }

        // The flags are never reset, so a second call on the same instance repeats the earlier
        // actions.
        return _install || _uninstall;
    }

    private void ParseArguments(string[] args)
    {
        foreach (var argument in args)
        {
            switch (argument)
            {
                case "-i":
                case "/install":
                case "-install":
                    _install = true;
                    break;
                case "/uninstall":
                case "-u":
                case "-uninstall":
                    _uninstall = true;
                    break;
            }
        }
    }

    private void Install()
    {
        Console.WriteLine($"Installing {_serviceName} service...");
        try
        {
            using Process process = new Process();
            process.StartInfo.CreateNoWindow = true;
            process.StartInfo.UseShellExecute = true;
            process.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
            process.StartInfo.FileName = "SC";
            // sc requires a space after each "binpath=" and "start="; the binary path is the base
            // directory joined directly to the domain's friendly name plus .exe.
            process.StartInfo.Arguments = $"create {_serviceName} binpath= \"{_baseDirectory}{_executableName}.exe\" start= auto";
            process.Start();
            process.WaitForExit(300000);
            // If the five-minute wait expires, HasExited is false and the next step runs anyway;
            // only a finished sc with a non-zero exit code stops the sequence.
            if (process.HasExited && process.ExitCode != 0)
            {
                Console.WriteLine($"Creating service {_serviceName} error {process.ExitCode}");
                return;
            }

            using Process process2 = new Process();
            process2.StartInfo.CreateNoWindow = true;
            process2.StartInfo.UseShellExecute = true;
            process2.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
            process2.StartInfo.FileName = "SC";
            process2.StartInfo.Arguments = $"start {_serviceName}";
            process2.Start();
            process2.WaitForExit(300000);
            if (process2.HasExited && process2.ExitCode != 0)
            {
                Console.WriteLine($"Starting service {_serviceName} error {process2.ExitCode}");
                return;
            }

            using Process process3 = new Process();
            process3.StartInfo.CreateNoWindow = true;
            process3.StartInfo.UseShellExecute = true;
            process3.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
            process3.StartInfo.FileName = "SC";
            // Recovery policy: restart 5000 ms after a failure, with the failure count reset after
            // 86400 s, which is one day.
            process3.StartInfo.Arguments = $"failure {_serviceName} reset= 86400 actions= restart/5000";
            process3.Start();
            process3.WaitForExit(300000);
            if (process3.HasExited && process3.ExitCode != 0)
            {
                Console.WriteLine($"Configuring service {_serviceName} error {process3.ExitCode}");
            }
        }
        catch
        {
        }
    }

    private void Uninstall()
    {
        Console.WriteLine($"Uninstalling {_serviceName} service...");
        try
        {   
            using Process process = new Process();
            process.StartInfo.CreateNoWindow = true;
            process.StartInfo.UseShellExecute = true;
            process.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
            process.StartInfo.FileName = "SC";
            process.StartInfo.Arguments = $"stop {_serviceName}";
            process.Start();
            process.WaitForExit(300000);
            // A failed stop is only reported; the delete below still runs.
            if (process.HasExited && process.ExitCode != 0)
            {
                Console.WriteLine($"Stopping service {_serviceName} error {process.ExitCode}");
            }

            using Process process2 = new Process();
            
            process2.StartInfo.CreateNoWindow = true;
            process2.StartInfo.UseShellExecute = true;
            process2.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
            process2.StartInfo.FileName = "SC";
            process2.StartInfo.Arguments = $"delete {_serviceName}";
            process2.Start();
            process2.WaitForExit(300000);
            if (process2.HasExited && process2.ExitCode != 0)
            {
                Console.WriteLine($"Deleting service {_serviceName} error {process2.ExitCode}");
            }
        }
        catch
        {
        }
    }

    /// <summary>
    /// Captured once in the constructor from the current AppDomain, together with the executable
    /// name, to build the service binary path.
    /// </summary>
    private readonly string _baseDirectory;

    private readonly string _executableName;

    private readonly string _serviceName;

    private bool _install;

    private bool _uninstall;

    public ServiceInstaller(string serviceName)
    {
        _serviceName = serviceName;
        _baseDirectory = AppDomain.CurrentDomain.BaseDirectory;
        _executableName = AppDomain.CurrentDomain.FriendlyName;
    }
}
