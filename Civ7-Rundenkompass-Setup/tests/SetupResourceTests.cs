/*
 * Checks the built setup exe by reading the .NET manifest resources from its PE image with
 * Resources, then applying the same reader to the uninstaller exe found among them. The payload
 * resource is opened as a zip and its entries compared, and both exes are searched as text for
 * manifest markers.
 */
using System.IO.Compression;
using System.Reflection.Metadata;
using System.Reflection.PortableExecutable;
using System.Text;

namespace Civ7Rundenkompass.Setup.Tests;

public class SetupResourceTests
{
    /// <summary>The manifest resources of a .NET exe, by name.</summary>
    static Dictionary<string, byte[]> Resources(byte[] exe)
    {
        using var pe = new PEReader(new MemoryStream(exe));
        var metadata = pe.GetMetadataReader();
        var resources = pe.GetSectionData(pe.PEHeaders.CorHeader!.ResourcesDirectory.RelativeVirtualAddress);
        return metadata.ManifestResources.Select(metadata.GetManifestResource).ToDictionary(r => metadata.GetString(r.Name), r =>
        {
            // Each embedded resource is a 4-byte length followed by its bytes.
            var reader = resources.GetReader((int)r.Offset, resources.Length - (int)r.Offset);
            return reader.ReadBytes(reader.ReadInt32());
        });
    }

    static void AssertWindows10Manifest(byte[] exe)
    {
        // Decoding the whole exe as UTF-8 finds the embedded manifest text wherever it sits in the
        // file.
        var text = Encoding.UTF8.GetString(exe);
        Assert.Contains("{8e0f7a12-bfb3-4fe8-b9a5-48fd50a15a9a}", text);
        Assert.Contains("level=\"asInvoker\"", text);
    }

    [Fact]
    public void SetupCarriesLogoPayloadAndUninstaller()
    {
        var setup = File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "Civ7-Rundenkompass-Setup.exe"));
        var resources = Resources(setup);
        Assert.Equal(["Civ7Logo", "Civ7Payload", "Civ7Uninstaller"], resources.Keys.Order());
        AssertWindows10Manifest(setup);

        using var payload = new ZipArchive(new MemoryStream(resources["Civ7Payload"]));
        // Ordinal order puts capitals first, so "PresentationFramework.dll" precedes
        // "coreclr.dll"; backslashes in entry names become slashes before the comparison.
        Assert.Equal(
            ["Civ7Trainer.exe", "Companion/coach-runner.cjs", "Companion/server.cjs", "PresentationFramework.dll",
             "coreclr.dll", "hostfxr.dll", "hostpolicy.dll", "runtime/node.exe"],
            payload.Entries.Select(e => e.FullName.Replace('\\', '/')).Order(StringComparer.Ordinal));

        var uninstaller = Resources(resources["Civ7Uninstaller"]);
        Assert.Equal(["Civ7Logo"], uninstaller.Keys);
        Assert.Equal(resources["Civ7Logo"], uninstaller["Civ7Logo"]);
        AssertWindows10Manifest(resources["Civ7Uninstaller"]);
    }
}
