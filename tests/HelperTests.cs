/*
 * Unit tests for the helpers: ProcessRunner's captured output, time-out and missing-command
 * results, the SHA-256 hex helper, RequireField on a configuration manager, and reading
 * ServiceDebugParams.
 */
using App.Authentication;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging.Abstractions;
using Services.Common;

namespace Backend.Tests;

public class HelperTests
{
    [Fact]
    public void TryRunReturnsWhatTheCommandPrinted()
    {
        Assert.True(_runner.TryRun("echo", "hello", 10000, out var output));
        Assert.Equal("hello\n", output);
        // Printing 20000 lines to stderr before 20000 to stdout checks that a run with large
        // output on both streams still completes, and that the captured output ends with stdout's
        // last lines.
        Assert.True(_runner.TryRun("sh", "-c \"seq 20000 >&2; seq 20000\"", 10000, out output));
        Assert.EndsWith("\n19999\n20000\n", output);
    }

    [Fact]
    public void TryRunFailsWhenTheCommandOutlivesTheTimeOut()
    {
        // A run past its 200 ms limit returns false with an empty string rather than partial
        // output.
        Assert.False(_runner.TryRun("sleep", "10", 200, out var output));
        Assert.Equal("", output);
    }

    [Fact]
    public void TryRunFailsWhenTheCommandDoesNotExist()
    {
        Assert.False(_runner.TryRun("no-such-command-here", "", 10000, out _));
    }

    [Fact]
    public void ComputeSha256HexGivesTheKnownDigest()
    {
        // The digest of "abc" is the standard SHA-256 test vector in lowercase hex, the form
        // BasicAuthenticator compares with the configured hash.
        Assert.Equal("ba7816bf8f01cfea414140de5dae2223b00361a396177a9cb410ff61f20015ad", HashHelper.ComputeSha256Hex("abc"));
    }

    [Fact]
    public void RequireFieldReturnsTheManagerOrNamesTheMissingField()
    {
        var configuration = new ConfigurationManager();
        configuration["Port"] = "5000";

        // RequireField returns the same manager, which lets Program chain calls; a missing key
        // throws with its name in quotes.
        Assert.Same(configuration, configuration.RequireField("Port"));
        var exception = Assert.Throws<KeyNotFoundException>(() => configuration.RequireField("BasicAuthentication:UserName"));
        Assert.Contains("\"BasicAuthentication:UserName\"", exception.Message);
    }

    [Fact]
    public void ServiceDebugParamsAreReadFromTheFileBesideTheProgram()
    {
        Assert.False(ServiceDebugParams.Instance.SslForCustomSmtpEnabled);
    }

    private readonly ProcessRunner _runner = new(NullLogger<ProcessRunner>.Instance);
}
