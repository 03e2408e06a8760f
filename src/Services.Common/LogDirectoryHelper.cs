/*
 * Publishes a per-run log folder in the LogsDir environment variable, under common application
 * data on Windows and under the app base directory elsewhere.
 */
using System.IO;

namespace App.Authentication;

public static class LogDirectoryHelper
{
    public static void SetLogsDirectoryVariable(string prefix, string suffix)
    {
        var logsDirName = $"Logs_{prefix}{suffix}";
        var programDataPath = AppDomain.CurrentDomain.BaseDirectory;
        if (OperatingSystem.IsWindows())
        {
            programDataPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
        }
        var currentDate = DateTime.Now.ToString("yyyy-MM-dd#HH_mm_ss");
        // E.g. prefix Auth and suffix Svc give <root>/Auth/Logs_AuthSvc/<timestamp>; the folder
        // itself is not created here.
        var debugLogsPath = Path.Combine(programDataPath, prefix, logsDirName, currentDate);

        Environment.SetEnvironmentVariable("LogsDir", debugLogsPath);
    }
}
