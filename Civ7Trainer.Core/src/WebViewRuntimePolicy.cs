/*
 * Treats the runtime as installed only when the version parses above 0.0.0.0.
 */
namespace Civ7Trainer.Core;

public static class WebViewRuntimePolicy
{
    public static bool IsInstalled(string? value) => Version.TryParse(value, out var version) && version > new Version(0, 0, 0, 0);
}
