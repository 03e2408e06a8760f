/*
 * Runs an external program with redirected streams and a time limit, and returns true only when it
 * exits in time. Its standard output comes back through the out parameter, and failures to start
 * are logged rather than thrown.
 */
using Microsoft.Extensions.Logging;
using System.Diagnostics;
using System.Text;

namespace App.Authentication;

public class ProcessRunner : ICommandRunner
{
    public bool TryRun(string fileName, string arguments, int timeoutMilliseconds, out string output)
    {
        output = "";

        try
        {
            using Process process = new Process();
            process.StartInfo.FileName = fileName;
            process.StartInfo.Arguments = arguments;
            process.StartInfo.UseShellExecute = false;
            process.StartInfo.RedirectStandardOutput = true;
            process.StartInfo.RedirectStandardInput = true;
            process.StartInfo.RedirectStandardError = true;
            process.EnableRaisingEvents = false;
            process.StartInfo.StandardOutputEncoding = Encoding.UTF8;
            process.StartInfo.CreateNoWindow = true;
            process.Start();
            // Stdout is read to the end in the background while BeginErrorReadLine drains stderr,
            // so neither pipe can fill up and stall the child before WaitForExit returns.
            Task<string> outputTask = process.StandardOutput.ReadToEndAsync();
            process.BeginErrorReadLine();

            bool executedWithoutTimeout = process.WaitForExit(timeoutMilliseconds);
            if (!executedWithoutTimeout)
            {
                // On timeout the process is killed and given up to 60 s to end; output stays empty
                // and false is returned.
                process.Kill();
                process.WaitForExit(60000);
            }
            else
            {
                output = outputTask.Result;
                return true;
            }

            return false;
        }
        catch (Exception e)
        {
            _logger?.LogError(e, "Error starting service process (FFB1867A-CADF-4098-8F36-5E08C5372899)");
            return false;
        }
    }

    public ProcessRunner(ILogger<ProcessRunner> logger)
    {
        _logger = logger;
    }

    private readonly ILogger<ProcessRunner>? _logger;
}
