namespace App.Authentication
{
    public interface IPasswordVerifier
    {
        bool TryVerify(string cmd, string arguments, int time_out_ms, out string result);
    }
}
