/*
 * OAuth SMTP sender whose defaults are Yandex's host and port 465.
 */
namespace App.Authentication;

class YandexEmailSender() : OAuthSmtpEmailSender("smtp.yandex.ru", 465);
