/*
 * Loads optional debug switches once from ServiceDebugParams.json in the app base directory, and
 * falls back to defaults when the file is missing or unreadable.
 */
using System.ComponentModel;
using System.IO;
using System.Text.Json;
using System.Threading;

namespace Services.Common;

[Serializable]
public class ServiceDebugParams
{
    public static ServiceDebugParams Instance => LazyInstance.Value;

    private static readonly string AppDirectory = AppDomain.CurrentDomain.BaseDirectory;

    private static readonly string DebugParamsFileName = "ServiceDebugParams.json";

    /// <summary>
    /// PublicationOnly may run ReadDebugParams on several threads at first access, but only one
    /// result is kept.
    /// </summary>
    private static readonly Lazy<ServiceDebugParams> LazyInstance = new Lazy<ServiceDebugParams>(
        ReadDebugParams,
        LazyThreadSafetyMode.PublicationOnly);

    private static ServiceDebugParams ReadDebugParams()
    {
        try
        {
            return JsonSerializer.Deserialize<ServiceDebugParams>(File.ReadAllText(Path.Combine(AppDirectory, DebugParamsFileName)));
        }
        catch (Exception)
        {
            return new ServiceDebugParams();
        }
    }

    /// <summary>
    /// The initializer, not DefaultValue, supplies true when the property is absent.
    /// </summary>
    [DefaultValue(true)]
    public bool SslForCustomSmtpEnabled { get; set; } = true;
}
