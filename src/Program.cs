/*
 * Starts the backend web service. Command-line install and uninstall switches are handled first.
 * Otherwise it sets the log directory, fails early when the port or Basic credentials are not
 * configured, opens the firewall port and listens on every address. It then serves one POST
 * endpoint, guarded by Basic authentication, that emails a notification.
 */
using App.Authentication;
using Microsoft.AspNetCore.Authentication;

// Run returns true when it has handled an install or uninstall switch, such as -i or -u, so the
// web host must not start after it.
if (new ServiceInstaller("Backend").Run(args))
{
    return;
}

LogDirectoryHelper.SetLogsDirectoryVariable("Backend", "");
var builder = WebApplication.CreateBuilder(args);
builder.Host.UseWindowsService();
builder.Configuration.RequireField("Port").RequireField("BasicAuthentication:UserName").RequireField("BasicAuthentication:PasswordHash");
var port = builder.Configuration.GetValue<int>("Port");
FirewallHelper.OpenFirewallPort(port, "Backend", "TCP");
builder.WebHost.ConfigureKestrel(options => options.ListenAnyIP(port));
builder.Services.AddAuthentication("BasicAuthentication")
    .AddScheme<AuthenticationSchemeOptions, BasicAuthenticationHandler>("BasicAuthentication", null);
builder.Services.AddAuthorization(options => options.AddPolicy("BasicAuthentication", policy => policy.RequireAuthenticatedUser()));
builder.Services.AddSingleton<IBasicAuthenticator, BasicAuthenticator>();
builder.Services.AddScoped<INotificationSender<EmailSettings>, EmailNotificationService>();

var app = builder.Build();
app.MapPost("/notifications", [BasicAuthorize] async (Notification notification, INotificationSender<EmailSettings> sender, IConfiguration configuration) =>
{
    try
    {
        // The Email section is bound again on each request. A NotificationException, for example
        // for an empty subject, becomes a 400 with its message.
        await sender.SendAsync(notification.Subject, notification.Message, configuration.GetSection("Email").Get<EmailSettings>()!);
        return Results.Ok();
    }
    catch (NotificationException e)
    {
        return Results.BadRequest(e.Message);
    }
});
app.Run();

record Notification(string Subject, string Message);
