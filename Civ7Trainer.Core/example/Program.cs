// Example caller of Civ7Trainer.Core: the main application's part of an update check.
// Usage: dotnet run -- ENVELOPE.json PUBLIC_KEY.pem INSTALLED_VERSION
using Civ7Trainer.Core;

if (args.Length != 3)
{
    Console.Error.WriteLine("usage: ENVELOPE.json PUBLIC_KEY.pem INSTALLED_VERSION");
    return 2;
}

var envelope = File.ReadAllText(args[0]);
var publicKey = File.ReadAllText(args[1]);
UpdateRelease release;
try
{
    release = UpdatePolicy.Verify(envelope, publicKey);
}
catch (Exception e)
{
    // Any refusal (bad signature, bad metadata, malformed envelope or key) means no update.
    Console.Error.WriteLine(e.Message);
    return 1;
}

Console.WriteLine($"Version: {release.Version}");
Console.WriteLine($"URL:     {release.Url}");
Console.WriteLine($"Size:    {release.Size} bytes");
Console.WriteLine($"Newer than {args[2]}: {UpdatePolicy.IsNewer(release.Version, args[2])}");
return 0;
