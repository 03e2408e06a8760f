/*
 * Fails fast on a missing configuration key: RequireField throws KeyNotFoundException when the
 * value is null, otherwise returns the manager for chaining.
 */
using Microsoft.Extensions.Configuration;

namespace App.Authentication;

public static class ConfigurationExtensions
{
    public static ConfigurationManager RequireField(this ConfigurationManager configurationManager, string field)
    {
        if (configurationManager[field] == null)
        {
            throw new KeyNotFoundException($"Field \"{field}\" is missing in appsettings.json");
        }

        return configurationManager;
    }
}
