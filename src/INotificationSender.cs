/*
 * Contract for sending a subject and message with settings of a type chosen by each sender.
 */
using System.Threading.Tasks;

namespace App.Authentication
{
    public interface INotificationSender<in TSettings>
    {
        Task SendAsync(string subject, string message, TSettings settings);
    }
}
