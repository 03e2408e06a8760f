/*
 * Sends one email per recipient over a single MailKit SMTP connection authenticated with OAuth2,
 * using the sender address as the OAuth user. The settings' host and port are used when given, and
 * the subclass defaults otherwise.
 */
using MailKit.Net.Smtp;
using MailKit.Security;

namespace App.Authentication;

abstract class OAuthSmtpEmailSender : EmailMessageBuilderBase, INotificationSender<EmailSettings>
{
    public async Task SendAsync(string subject, string body, EmailSettings settings)
    {
        using var smtpClient = new SmtpClient();
        // A null host or a port of 0 falls back to the defaults; for example, port 0 with the
        // Yandex sender connects to 465.
        await smtpClient.ConnectAsync(settings.Host ?? _host, settings.Port == 0 ? _port : settings.Port, SecureSocketOptions.Auto);
        await smtpClient.AuthenticateAsync(new SaslMechanismOAuth2(settings.SenderAddress!, settings.AccessToken!));

        foreach (var recipient in settings.Recipients!)
        {
            await smtpClient.SendAsync(CreateMessage(subject, body, settings.SenderAddress!, recipient));
        }

        await smtpClient.DisconnectAsync(true);
    }

    protected OAuthSmtpEmailSender(string host, int port)
    {
        _host = host;
        _port = port;
    }

    private readonly string _host;

    private readonly int _port;
}
