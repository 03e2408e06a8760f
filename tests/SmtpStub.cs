/*
 * Finds a free port, then blocks construction until the Node process reports that it is listening,
 * so callers can send mail at once. Output lines arrive on another thread and are appended under a
 * lock, which StopAndReadMessages also takes.
 */
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;

namespace Backend.Tests;

// Runs stubs/smtp-server.js on a free loopback port and collects what it prints.
sealed class SmtpStub : IDisposable
{
    public static readonly string StubsDirectory = FindStubsDirectory();

    public SmtpStub()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        // Binding port 0 lets the operating system pick a free port, and stopping the listener
        // releases it for the stub.
        Port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();

        var listening = new TaskCompletionSource();
        _process = Process.Start(new ProcessStartInfo("node", [Path.Combine(StubsDirectory, "smtp-server.js"), Port.ToString()])
        {
            RedirectStandardOutput = true
        })!;
        _process.OutputDataReceived += (_, e) =>
        {
            lock (_output)
            {
                _output.AppendLine(e.Data);
            }
            if (e.Data?.Contains("listening") == true)
            {
                listening.TrySetResult();
            }
        };
        _process.BeginOutputReadLine();
        // The constructor returns only once the stub accepts connections, or throws after 30
        // seconds.
        if (!listening.Task.Wait(TimeSpan.FromSeconds(30)))
        {
            throw new TimeoutException("The SMTP stand-in did not start");
        }
    }

    public int Port { get; }

    // Stops the stand-in and returns the messages it printed, one block each.
    public string[] StopAndReadMessages()
    {
        _process.Kill();
        _process.WaitForExit();
        lock (_output)
        {
            // Killing the process and waiting for it ensures all output has been read. Skip(1)
            // drops the text before the first separator, such as the listening line.
            return _output.ToString().Split("--- message ").Skip(1).ToArray();
        }
    }

    public void Dispose()
    {
        _process.Kill();
        _process.Dispose();
    }

    private static string FindStubsDirectory()
    {
        var directory = new DirectoryInfo(AppContext.BaseDirectory);
        // Walks up from the test binaries until a folder containing stubs is found.
        while (!Directory.Exists(Path.Combine(directory.FullName, "stubs")))
        {
            directory = directory.Parent!;
        }

        return Path.Combine(directory.FullName, "stubs");
    }

    private readonly Process _process;

    private readonly System.Text.StringBuilder _output = new();
}
