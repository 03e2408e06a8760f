/*
 * Kinds of SMTP login; the members take the implicit values 0, 1 and 2 in declared order.
 */
namespace Services.Common.Notifications.Email
{
    public enum SmtpAuthorizationType
    {
        Google,
        Yandex,
        Other
    }
}
