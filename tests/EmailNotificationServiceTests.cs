/*
 * Tests EmailNotificationService against a local SMTP stub. For each authorization type, every
 * recipient must get its own message sent as the expected user. Incomplete settings, or an empty
 * subject or message, must be refused with the matching exception. ValidSettings gives a complete
 * baseline that each test changes in one field.
 */
using App.Authentication;
using Services.Common.Notifications.Email;

namespace Backend.Tests;

public class EmailNotificationServiceTests
{
    /// <summary>
    /// The stub's header line names the authenticated user: the Other type is expected to log in
    /// with UserName, while Google and Yandex log in as the sender address through OAuth2.
    /// </summary>
    [Theory]
    [InlineData(SmtpAuthorizationType.Other, "user")]
    [InlineData(SmtpAuthorizationType.Google, "backend@example.com")]
    [InlineData(SmtpAuthorizationType.Yandex, "backend@example.com")]
    public async Task SendAsyncSendsTheMessageToEveryRecipientAsTheAuthenticatedUser(SmtpAuthorizationType type, string expectedUser)
    {
        using var smtp = new SmtpStub();
        var settings = ValidSettings(type);
        settings.Port = smtp.Port;

        await new EmailNotificationService().SendAsync("Disk almost full", "Only 3% left on C:", settings);

        var messages = smtp.StopAndReadMessages();
        // Two recipients give exactly two message blocks, and each block is checked for sender,
        // recipient, user, subject and body.
        Assert.Equal(2, messages.Length);
        foreach (var recipient in settings.Recipients!)
        {
            Assert.Contains(messages, message =>
                message.StartsWith($"from backend@example.com to {recipient} by {expectedUser}\n")
                && message.Contains("Subject: Disk almost full")
                && message.Contains("Only 3% left on C:"));
        }
    }

    [Fact]
    public async Task SendAsyncRefusesIncompleteSettings()
    {
        // Each copy breaks exactly one field: an empty sender, port 0, or a null token for an
        // OAuth type.
        var withoutSender = ValidSettings(SmtpAuthorizationType.Other);
        withoutSender.SenderAddress = "";
        var withoutPort = ValidSettings(SmtpAuthorizationType.Other);
        withoutPort.Port = 0;
        var withoutToken = ValidSettings(SmtpAuthorizationType.Google);
        withoutToken.AccessToken = null;

        foreach (var settings in new[] { withoutSender, withoutPort, withoutToken })
        {
            await Assert.ThrowsAsync<InvalidEmailSettingsException>(() => new EmailNotificationService().SendAsync("Subject", "Message", settings));
        }
    }

    [Theory]
    [InlineData("", "Message")]
    [InlineData("Subject", "")]
    public async Task SendAsyncRefusesAnEmptySubjectOrMessage(string subject, string message)
    {
        await Assert.ThrowsAsync<NotificationException>(() => new EmailNotificationService().SendAsync(subject, message, ValidSettings(SmtpAuthorizationType.Other)));
    }

    private static EmailSettings ValidSettings(SmtpAuthorizationType type) => new()
    {
        AuthorizationType = type,
        SenderAddress = "backend@example.com",
        Recipients = ["first@example.com", "second@example.com"],
        AccessToken = "token",
        Host = "127.0.0.1",
        Port = 25,
        UserName = "user",
        Password = "secret"
    };
}
