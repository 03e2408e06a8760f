/*
 * Validates email settings and content, then hands the send to a sender chosen by authorization
 * type: Google, Yandex or basic SMTP. The sender is cached on the instance and rebuilt only when a
 * call arrives with a different type.
 */
using Services.Common.Notifications.Email;

namespace App.Authentication;

public class EmailNotificationService : INotificationSender<EmailSettings>
{
    public virtual async Task SendAsync(string subject, string message, EmailSettings notificationSettings)
    {
        if (!AreSettingsValid(notificationSettings))
        {
            throw new InvalidEmailSettingsException("Email Settings are incorrect");
        }

        // Checked after the settings, so bad settings are reported first even when the subject or
        // message is empty.
        if (string.IsNullOrEmpty(subject) || string.IsNullOrEmpty(message))
        {
            throw new NotificationException($"Subject or Message of notification is incorrect. Subject - {subject}, Message - {message}");
        }

        EnsureSender(notificationSettings);
        await _sender!.SendAsync(subject, message, notificationSettings);
    }

    private bool AreSettingsValid(EmailSettings settings)
    {
        // Recipients must be non-empty; a null list makes Any throw ArgumentNullException instead
        // of yielding false.
        var isValid = !string.IsNullOrEmpty(settings.SenderAddress) && settings.Recipients.Any();
        switch (settings.AuthorizationType)
        {
            case SmtpAuthorizationType.Google:
            case SmtpAuthorizationType.Yandex:
                isValid &= !string.IsNullOrEmpty(settings.AccessToken);
                break;
            case SmtpAuthorizationType.Other:
                // A port of 0 counts as unset.
                isValid &= !string.IsNullOrEmpty(settings.Host) && settings.Port != 0;
                break;
            default:
                // Any enum value outside the three handled types is invalid.
                return false;
        }
        return isValid;
    }

    private void EnsureSender(EmailSettings settings)
    {
        var smtpAuthorizationType = settings.AuthorizationType;
        if (_sender == null)
        {
            CreateSender(smtpAuthorizationType);
            return;
        }
        // E.g. a Google call followed by another Google call reuses one GoogleEmailSender; a
        // following Other call replaces it with a BasicSmtpSender.
        if (_senderAuthorizationType == smtpAuthorizationType)
        {
            return;
        }
        CreateSender(smtpAuthorizationType);
    }

    private void CreateSender(
        SmtpAuthorizationType requiredSmtpAuthType)
    {
        _senderAuthorizationType = requiredSmtpAuthType;
        _sender = requiredSmtpAuthType switch
        {
            SmtpAuthorizationType.Google => new GoogleEmailSender(),
            SmtpAuthorizationType.Yandex => new YandexEmailSender(),
            SmtpAuthorizationType.Other => new BasicSmtpSender(),
            _ => throw new ArgumentOutOfRangeException(nameof(requiredSmtpAuthType))
        };
    }

    /// <summary>
    /// Paired with _senderAuthorizationType, which records the type the cached sender was built
    /// for.
    /// </summary>
    private INotificationSender<EmailSettings>? _sender;

    private SmtpAuthorizationType _senderAuthorizationType;
}
