/*
 * Sends each message over SMTP with an optional username and password login, using one connection
 * for all recipients.
 */
using MailKit.Net.Smtp;
using MailKit.Security;
using Services.Common;

namespace App.Authentication;

class BasicSmtpSender : EmailMessageBuilderBase, INotificationSender<EmailSettings>
{
    public async Task SendAsync(string subject, string body, EmailSettings settings)
    {
        using var smtpClient = new SmtpClient();
        smtpClient.CheckCertificateRevocation = ServiceDebugParams.Instance.SslForCustomSmtpEnabled;
        // XOAUTH2 is dropped from the server-advertised mechanisms, so AuthenticateAsync picks a
        // password-based one.
        smtpClient.AuthenticationMechanisms.Remove("XOAUTH2");
        await smtpClient.ConnectAsync(settings.Host, settings.Port, SecureSocketOptions.Auto);
        if (!string.IsNullOrEmpty(settings.UserName) && !string.IsNullOrEmpty(settings.Password))
        {
            await smtpClient.AuthenticateAsync(settings.UserName, settings.Password);
        }

        // Recipients is non-null once EmailNotificationService has validated the settings; each
        // recipient gets a separate message.
        foreach (var recipient in settings.Recipients!)
        {
            await smtpClient.SendAsync(CreateMessage(subject, body, settings.SenderAddress!, recipient));
        }

        await smtpClient.DisconnectAsync(true);
    }
}
