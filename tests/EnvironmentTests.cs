/*
 * Runs tests that touch process-wide state: the web program through WebApplicationFactory against
 * the SMTP stub, plus the service installer, firewall and log-directory helpers. Putting the stubs
 * directory first in PATH makes commands such as SC and netsh resolve to stubs. The tests then
 * read those stubs' command lines back from the temporary file named by STUBS_LOG. The collection
 * disables parallel runs because PATH and environment variables are shared by every test in the
 * process.
 */
using System.Globalization;
using System.Net;
using System.Net.Http.Json;
using App.Authentication;
using Microsoft.AspNetCore.Mvc.Testing;

namespace Backend.Tests;

[CollectionDefinition("Environment", DisableParallelization = true)]
public class EnvironmentCollection;

// Tests that run the program or change PATH and the environment variables.
[Collection("Environment")]
public class EnvironmentTests : IDisposable
{
    public EnvironmentTests()
    {
        // The ':' separator follows Unix PATH rules. xUnit builds a new instance for each test, so
        // each test gets a fresh temporary log file from the field initializer.
        Environment.SetEnvironmentVariable("PATH", $"{SmtpStub.StubsDirectory}:{_path}");
        Environment.SetEnvironmentVariable("STUBS_LOG", _stubsLog);
    }

    [Fact]
    public async Task PostNotificationsSendsTheMessageToBothRecipients()
    {
        using var smtp = new SmtpStub();
        // UseSetting overrides only Email:Port so the program mails this stub; the rest of the
        // Email section comes from the application's configuration.
        using var factory = new WebApplicationFactory<Program>().WithWebHostBuilder(builder => builder.UseSetting("Email:Port", smtp.Port.ToString()));

        var response = await Post(factory, "Basic YWRtaW46YWRtaW4=", "Backup done");

        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        var messages = smtp.StopAndReadMessages();
        Assert.Contains(messages, message => message.StartsWith("from backend@example.com to first@example.com ") && message.Contains("Subject: Backup done"));
        Assert.Contains(messages, message => message.StartsWith("from backend@example.com to second@example.com ") && message.Contains("Subject: Backup done"));
    }

    // YWRtaW46YWRtaW4= is admin:admin in base64, YWRtaW46d3Jvbmc= is admin:wrong.
    [Theory]
    [InlineData(null, "Backup done", HttpStatusCode.Unauthorized)]
    [InlineData("Basic YWRtaW46d3Jvbmc=", "Backup done", HttpStatusCode.Unauthorized)]
    [InlineData("Bearer abc", "Backup done", HttpStatusCode.Unauthorized)]
    [InlineData("Basic not-base64!", "Backup done", HttpStatusCode.Unauthorized)]
    [InlineData("Basic YWRtaW46YWRtaW4=", "", HttpStatusCode.BadRequest)]
    [InlineData("basic YWRtaW46YWRtaW4=", "", HttpStatusCode.BadRequest)]
    public async Task PostNotificationsRefusesBadRequests(string? authorization, string subject, HttpStatusCode expected)
    {
        // A missing, wrong, non-Basic or malformed credential is expected to give 401. The
        // lowercase "basic" row expects the scheme to match regardless of case, reaching the
        // endpoint, where the empty subject gives 400.
        using var factory = new WebApplicationFactory<Program>();

        var response = await Post(factory, authorization, subject);

        Assert.Equal(expected, response.StatusCode);
        // Every response, including the 400 ones, is expected to carry exactly one Basic
        // WWW-Authenticate challenge.
        Assert.Equal("Basic", response.Headers.WwwAuthenticate.Single().Scheme);
    }

    [Fact]
    public void ServiceInstallerRunsScToInstallAndUninstall()
    {
        // -i should create the service with automatic start and start it. It also sets it to
        // restart 5000 ms after a failure, with the failure count reset after 86400 seconds.
        Assert.True(new ServiceInstaller("Backend").Run(["-i"]));
        var installed = File.ReadAllLines(_stubsLog);
        Assert.StartsWith("SC create Backend binpath= ", installed[0]);
        Assert.EndsWith(" start= auto", installed[0]);
        Assert.Equal(["SC start Backend", "SC failure Backend reset= 86400 actions= restart/5000"], installed[1..]);

        // Deleting the log lets the uninstall lines be read alone: stop first, then delete.
        File.Delete(_stubsLog);
        Assert.True(new ServiceInstaller("Backend").Run(["-u"]));
        Assert.Equal(["SC stop Backend", "SC delete Backend"], File.ReadAllLines(_stubsLog));
    }

    [Fact]
    public void OpenFirewallPortRunsNetsh()
    {
        // The rule name is the given name plus _CURRENT, matching the current firewall profile.
        FirewallHelper.OpenFirewallPort(5000, "Backend", "TCP");

        Assert.Equal(
            ["netsh.exe firewall add portopening protocol=TCP port=5000 name=Backend_CURRENT mode=enable profile=CURRENT scope=ALL"],
            File.ReadAllLines(_stubsLog));
    }

    [Fact]
    public void SetLogsDirectoryVariablePointsLogsDirAtADatedFolder()
    {
        LogDirectoryHelper.SetLogsDirectoryVariable("Backend", "_Debug");

        var logsDir = Environment.GetEnvironmentVariable("LogsDir")!;
        // LogsDir must be a folder named by start time under BaseDirectory/Backend/Logs_Backend
        // plus the suffix, and its name must parse to within a minute of now.
        Assert.Equal(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Backend", "Logs_Backend_Debug"), Path.GetDirectoryName(logsDir));
        var date = DateTime.ParseExact(Path.GetFileName(logsDir), "yyyy-MM-dd#HH_mm_ss", CultureInfo.InvariantCulture);
        Assert.InRange(DateTime.Now - date, TimeSpan.Zero, TimeSpan.FromMinutes(1));
    }

    public void Dispose()
    {
        // Restores the PATH captured before the constructor changed it, so later tests see the
        // original environment.
        Environment.SetEnvironmentVariable("PATH", _path);
        Environment.SetEnvironmentVariable("STUBS_LOG", null);
        File.Delete(_stubsLog);
    }

    private static async Task<HttpResponseMessage> Post(WebApplicationFactory<Program> factory, string? authorization, string subject)
    {
        var client = factory.CreateClient();
        // A null header leaves the request anonymous; TryAddWithoutValidation lets malformed
        // values such as "Basic not-base64!" through unchanged.
        if (authorization != null)
        {
            client.DefaultRequestHeaders.TryAddWithoutValidation("Authorization", authorization);
        }

        return await client.PostAsJsonAsync("/notifications", new { subject, message = "All files copied" });
    }

    /// <summary>
    /// Captured by the field initializer before the constructor prepends the stubs directory, so
    /// Dispose can restore it.
    /// </summary>
    private readonly string _path = Environment.GetEnvironmentVariable("PATH")!;

    private readonly string _stubsLog = Path.GetTempFileName();
}
