/*
 * Contract for running an external program within a time limit and returning its captured output.
 */
namespace App.Authentication
{
    public interface ICommandRunner
    {
        bool TryRun(string fileName, string arguments, int timeoutMilliseconds, out string output);
    }
}
