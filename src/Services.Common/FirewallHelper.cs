/*
 * Adds a Windows firewall port rule by running netsh with a 60-second limit, and swallows any
 * failure after writing a console line.
 */
using System.Diagnostics;

namespace App.Authentication;

public static class FirewallHelper
{
    public static void OpenFirewallPort(int port, string name, string protocol)
    {
        try
        {
            using Process process = new Process();
            process.StartInfo.UseShellExecute = false;
            process.StartInfo.RedirectStandardOutput = true;
            process.StartInfo.RedirectStandardInput = true;
            process.StartInfo.RedirectStandardError = true;
            process.EnableRaisingEvents = false;
            process.StartInfo.CreateNoWindow = true;
            process.StartInfo.FileName = "netsh.exe";
            // ArgumentList passes each item as its own argument; e.g. (8080, "Api", "TCP") gives
            // protocol=TCP port=8080 name=Api_CURRENT.
            foreach (var argument in new[] { "firewall", "add", "portopening", $"protocol={protocol}", $"port={port}", $"name={name}_CURRENT", "mode=enable", "profile=CURRENT", "scope=ALL" })
                process.StartInfo.ArgumentList.Add(argument);
            process.Start();
            bool executedWithoutTimeout = process.WaitForExit(60000);
            if (!executedWithoutTimeout)
            {
                throw new TimeoutException("Could not wait for the completion of Netsh");
            }
        }
        catch (Exception)
        {
            // The timeout thrown above also lands here, so callers never see an exception or learn
            // whether the rule was added.
            Console.WriteLine($"An unknown error occurred when opening the port {port}");
        }
    }
}
