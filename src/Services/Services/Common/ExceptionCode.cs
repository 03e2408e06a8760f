namespace App.Authentication;

public class NotificationException(string message) : Exception(message);
