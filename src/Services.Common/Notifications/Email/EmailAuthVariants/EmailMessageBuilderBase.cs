/*
 * Gives email senders a shared HttpClient and a helper that builds a UTF-8 MimeKit message from a
 * System.Net.Mail message.
 */
using System.Net.Http;
using MimeKit;
using System.Text;
using System.Net.Mail;

namespace App.Authentication;

abstract class EmailMessageBuilderBase
{
    protected static readonly HttpClient SharedHttpClient = new HttpClient();

    protected MimeMessage CreateMessage(string subject, string body, string from, string to)
    {
        // MailAddress throws FormatException for a malformed from or to address.
        return MimeMessage.CreateFromMailMessage(new MailMessage(new MailAddress(from), new MailAddress(to))
        {
            Subject = subject,
            HeadersEncoding = Encoding.UTF8,
            SubjectEncoding = Encoding.UTF8,
            Body = body,
            BodyEncoding = Encoding.UTF8
        });
    }
}
