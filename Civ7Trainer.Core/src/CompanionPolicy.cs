/*
 * Pins the local companion service to one loopback address: checks that navigation targets stay on
 * it, builds the server script and data paths, and checks that a status JSON names the expected
 * service.
 */
using System.Text.Json;

namespace Civ7Trainer.Core;

public static class CompanionPolicy
{
    public const string Address = "http://127.0.0.1:18753/";

    public static bool IsLocalNavigation(string address)
    {
        // Host is compared as literal text, so localhost, another port or embedded credentials all
        // fail.
        return Uri.TryCreate(address, UriKind.Absolute, out var uri)
               && uri.Scheme == "http"
               && uri.Host == "127.0.0.1"
               && uri.Port == 18753
               && string.IsNullOrEmpty(uri.UserInfo);
    }

    public static string ServerPath(string root) => Path.Combine(root, "Companion", "server.cjs");
    public static string DataPath(string localAppData) => Path.Combine(localAppData, "Civ7Rundenkompass", "data");

    public static bool IsCompatibleService(string json)
    {
        try
        {
            // Malformed JSON throws JsonException; a non-object root or non-string values throw
            // InvalidOperationException, and both give false.
            using var doc = JsonDocument.Parse(json);
            return doc.RootElement.TryGetProperty("mode", out var mode)
                   && mode.GetString() == "local-rules"
                   && doc.RootElement.TryGetProperty("application", out var app)
                   && app.GetString() == "rundenkompass-info";
        }
        catch (JsonException)
        {
            return false;
        }
        catch (InvalidOperationException)
        {
            return false;
        }
    }
}
