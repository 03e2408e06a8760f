/*
 * OAuth SMTP sender whose defaults are Gmail's host and port 587.
 */
namespace App.Authentication;

class GoogleEmailSender() : OAuthSmtpEmailSender("smtp.gmail.com", 587);
