/*
 * Signs serialized release metadata with one RSA key made per test run, using SHA-256 with PSS
 * padding, and wraps the base64 payload and signature in a JSON envelope for UpdatePolicy.Verify.
 * The helpers are internal so ExampleTests can build the same envelopes and use the public key
 * PEM.
 */
using System.Security.Cryptography;
using System.Text.Json;
using Civ7Trainer.Core;

namespace Civ7Trainer.Core.Tests;

public class UpdatePolicyTests
{
    static readonly RSA Key = RSA.Create(2048);
    internal static readonly string PublicKey = Key.ExportSubjectPublicKeyInfoPem();

    /// <summary>
    /// Release("2.3.0") yields a URL ending in Civ7-Rundenkompass-Setup-2.3.0-win-x64.exe, size
    /// 1000 and the current UTC time in round-trip format.
    /// </summary>
    internal static UpdateRelease Release(string version, string? url = null) =>
        new(1, version, url ?? $"https://civ7-compass.example/releases/Civ7-Rundenkompass-Setup-{version}-win-x64.exe",
            new string('a', 64), 1000, DateTimeOffset.UtcNow.ToString("o"));

    static string Envelope(byte[] payload, byte[] signature) =>
        JsonSerializer.Serialize(new { payload = Convert.ToBase64String(payload), signature = Convert.ToBase64String(signature) });

    static byte[] Sign(byte[] payload) => Key.SignData(payload, HashAlgorithmName.SHA256, RSASignaturePadding.Pss);

    internal static string Signed(UpdateRelease release)
    {
        // The signature covers exactly these bytes, which the envelope carries unchanged as
        // base64.
        var payload = JsonSerializer.SerializeToUtf8Bytes(release);
        return Envelope(payload, Sign(payload));
    }

    /// <summary>An envelope whose payload was changed after it was signed.</summary>
    internal static string Tampered() =>
        Envelope(JsonSerializer.SerializeToUtf8Bytes(Release("9.9.9")), Sign(JsonSerializer.SerializeToUtf8Bytes(Release("2.3.0"))));

    static string Refusal(string envelope) =>
        Assert.Throws<InvalidDataException>(() => UpdatePolicy.Verify(envelope, PublicKey)).Message;

    [Fact]
    public void VerifyReturnsTheSignedRelease()
    {
        var release = UpdatePolicy.Verify(Signed(Release("2.3.0")), PublicKey);
        Assert.Equal("2.3.0", release.Version);
        Assert.Equal(1000, release.Size);
    }

    [Fact]
    public void VerifyRefusesChangedUnmatchedOrOversizedEnvelopes()
    {
        Assert.Equal("Update signature invalid.", Refusal(Tampered()));
        // A validly signed release whose URL points to another host is still refused.
        Assert.Equal("Update metadata invalid.", Refusal(Signed(Release("2.3.0", "https://elsewhere.example/setup.exe"))));
        // 32,769 spaces are refused for size, not as malformed JSON.
        Assert.Equal("Update manifest too large.", Refusal(new string(' ', 32769)));
    }

    [Fact]
    public void IsNewerComparesParsedVersions()
    {
        // 2.10.0 beats 2.9.0 because the parts compare as numbers, while an unparseable version is
        // simply not newer.
        Assert.True(UpdatePolicy.IsNewer("2.10.0", "2.9.0"));
        Assert.False(UpdatePolicy.IsNewer("2.2.0", "2.2.0"));
        Assert.False(UpdatePolicy.IsNewer("2.1.0", "2.2.0"));
        Assert.False(UpdatePolicy.IsNewer("latest", "2.2.0"));
    }

    [Fact]
    public void IsDueAfterSixHoursOrWhenTheLastCheckIsMissingOrInTheFuture()
    {
        var now = DateTimeOffset.UtcNow;
        Assert.True(UpdatePolicy.IsDue(null, now));
        Assert.False(UpdatePolicy.IsDue(now.AddHours(-1), now));
        Assert.True(UpdatePolicy.IsDue(now.AddHours(-7), now));
        // A last check one hour in the future also counts as due.
        Assert.True(UpdatePolicy.IsDue(now.AddHours(1), now));
    }
}
