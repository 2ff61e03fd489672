/*
 * Runs the example program in-process against a signed or tampered update envelope and checks its
 * exit code and console text.
 */
using System.Reflection;

namespace Civ7Trainer.Core.Tests;

public class ExampleTests
{
    static (int Code, string Output) Run(string envelope)
    {
        var dir = Directory.CreateTempSubdirectory().FullName;
        File.WriteAllText(Path.Combine(dir, "update.json"), envelope);
        File.WriteAllText(Path.Combine(dir, "public.pem"), UpdatePolicyTests.PublicKey);
        var output = new StringWriter();
        var (stdout, stderr) = (Console.Out, Console.Error);
        Console.SetOut(output);
        // Both streams go into one writer, so on a refusal the stderr message is the whole
        // captured output.
        Console.SetError(output);
        try
        {
            var main = Assembly.Load("Civ7Trainer.Core.Example").EntryPoint!;
            string[] args = [Path.Combine(dir, "update.json"), Path.Combine(dir, "public.pem"), "2.2.0"];
            // The example's entry point takes the string array and returns its exit code as an
            // object, hence the cast.
            return ((int)main.Invoke(null, [args])!, output.ToString());
        }
        finally
        {
            // Console writers are restored and the temp folder removed even if the entry point
            // throws.
            Console.SetOut(stdout);
            Console.SetError(stderr);
            Directory.Delete(dir, true);
        }
    }

    [Fact]
    public void ExamplePrintsTheVerifiedReleaseOrTheRefusal()
    {
        var (code, output) = Run(UpdatePolicyTests.Signed(UpdatePolicyTests.Release("2.3.0")));
        Assert.Equal(0, code);
        Assert.Contains("Version: 2.3.0", output);
        Assert.Contains("Newer than 2.2.0: True", output);

        (code, output) = Run(UpdatePolicyTests.Tampered());
        Assert.Equal(1, code);
        Assert.Equal("Update signature invalid.", output.Trim());
    }
}
