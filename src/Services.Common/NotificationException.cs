/*
 * Notification failures; invalid email settings use a more specific subtype.
 */
namespace App.Authentication;

public class NotificationException(string message) : Exception(message);

public class InvalidEmailSettingsException(string message) : NotificationException(message);
