/*
 * Counts a runtime as installed only when its version string parses and is above 0.0.0.0.
 */
using System;

namespace Civ7Trainer.Core;

public static class WebViewRuntimePolicy
{
    public static bool IsInstalled(string value) =>
        Version.TryParse(value, out var version) && version > new Version(0, 0, 0, 0);
}
