using System.Threading.Tasks;

namespace App.Authentication
{
    public interface ICredentialSink<in TItem>
    {
        Task ProcessAsync(string key, string value, TItem item);
    }
}
