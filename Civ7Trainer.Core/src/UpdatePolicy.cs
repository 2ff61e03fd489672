/*
 * Decides when an update check is due and which version is newer. It accepts a release manifest
 * only after the RSA-PSS signature over its payload verifies and the metadata passes strict
 * checks.
 */
using System.Security.Cryptography;
using System.Text.Json;
using System.Text.RegularExpressions;

namespace Civ7Trainer.Core;

public sealed record UpdateRelease(int Schema, string Version, string Url, string Sha256, long Size, string PublishedAt);

public static class UpdatePolicy
{
    public const string ManifestUrl = "https://civ7-compass.example/releases/latest.json";

    /// <summary>
    /// If either string fails to parse, the result is false; 1.2.10 beats 1.2.9 because Version
    /// compares parts numerically.
    /// </summary>
    public static bool IsNewer(string candidate, string current) =>
        Version.TryParse(candidate, out var next) &&
        Version.TryParse(current, out var prev) &&
        next > prev;

    /// <summary>
    /// Due when there was no check, after six hours (5h59m is not due), or when the last check lies
    /// in the future.
    /// </summary>
    public static bool IsDue(DateTimeOffset? lastCheck, DateTimeOffset now) =>
        lastCheck is null || now - lastCheck.Value >= TimeSpan.FromHours(6) || lastCheck.Value > now;

    public static UpdateRelease Verify(string envelope, string publicKey)
    {
        // Size is capped before parsing, and the signature is checked on the raw payload bytes
        // before any deserialization.
        if (envelope.Length > 32768) throw new InvalidDataException("Update manifest too large.");
        using var document = JsonDocument.Parse(envelope);
        var payload = Convert.FromBase64String(document.RootElement.GetProperty("payload").GetString()!);
        var signature = Convert.FromBase64String(document.RootElement.GetProperty("signature").GetString()!);
        using var rsa = RSA.Create();
        rsa.ImportFromPem(publicKey);
        if (!rsa.VerifyData(payload, signature, HashAlgorithmName.SHA256, RSASignaturePadding.Pss))
            throw new InvalidDataException("Update signature invalid.");
        var release = JsonSerializer.Deserialize<UpdateRelease>(payload) ?? throw new InvalidDataException("Update missing.");
        // Requires an x.y.z version, lowercase hex SHA-256, a size from 1 byte to 1 GiB, a publish
        // time at most one day ahead, and a URL rebuilt exactly from the version.
        if (release.Schema != 1
            || release.Version is null || release.Sha256 is null
            || !Regex.IsMatch(release.Version, @"^\d+\.\d+\.\d+$")
            || !Version.TryParse(release.Version, out _)
            || !Regex.IsMatch(release.Sha256, @"^[a-f0-9]{64}$")
            || release.Size is < 1 or > 1073741824
            || !DateTimeOffset.TryParse(release.PublishedAt, out var published)
            || published > DateTimeOffset.UtcNow.AddDays(1)
            || release.Url != $"https://civ7-compass.example/releases/Civ7-Rundenkompass-Setup-{release.Version}-win-x64.exe")
            throw new InvalidDataException("Update metadata invalid.");
        return release;
    }
}
