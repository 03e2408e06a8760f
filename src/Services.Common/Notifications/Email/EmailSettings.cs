/*
 * Holds email notification settings; which fields matter depends on AuthorizationType: an access
 * token for Google or Yandex, host and port for Other.
 */
using Services.Common.Notifications.Email;

namespace App.Authentication;

public class EmailSettings
{
    public SmtpAuthorizationType AuthorizationType { get; set; }

    public string? SenderAddress { get; set; }

    public IEnumerable<string>? Recipients { get; set; }

    public string? AccessToken { get; set; }

    public string? Host { get; set; }

    public int Port { get; set; }

    public string? UserName { get; set; }

    public string? Password { get; set; }
}
