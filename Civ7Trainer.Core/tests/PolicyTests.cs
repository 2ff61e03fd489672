/*
 * Checks the small Core policies: which URLs count as the companion's own pages, how its service
 * reply is recognized, the call order used to bring a window forward, and when the WebView runtime
 * counts as installed.
 */
using Civ7Trainer.Core;

namespace Civ7Trainer.Core.Tests;

public class PolicyTests
{
    [Fact]
    public void IsLocalNavigationAcceptsOnlyTheCompanionAddress()
    {
        Assert.True(CompanionPolicy.IsLocalNavigation(CompanionPolicy.Address + "coach"));
        // Each rejected URL keeps the loopback host but changes the port, changes the scheme or
        // adds user info.
        Assert.False(CompanionPolicy.IsLocalNavigation("http://127.0.0.1:18754/"));
        Assert.False(CompanionPolicy.IsLocalNavigation("https://127.0.0.1:18753/"));
        Assert.False(CompanionPolicy.IsLocalNavigation("http://user@127.0.0.1:18753/"));
    }

    [Fact]
    public void IsCompatibleServiceNeedsBothNamesAsStrings()
    {
        Assert.True(CompanionPolicy.IsCompatibleService("""{"mode":"local-rules","application":"rundenkompass-info"}"""));
        Assert.False(CompanionPolicy.IsCompatibleService("""{"mode":"local-rules","application":"other"}"""));
        // Malformed JSON yields false instead of an exception, and a number where a string is
        // expected also fails.
        Assert.False(CompanionPolicy.IsCompatibleService("{"));
        Assert.False(CompanionPolicy.IsCompatibleService("""{"mode":1,"application":"rundenkompass-info"}"""));
    }

    [Fact]
    public void ActivateRestoresOnlyWhenMinimizedAndActivatesLast()
    {
        var calls = new List<string>();
        WindowActivation.Activate(true, () => calls.Add("show"), () => calls.Add("restore"), () => calls.Add("activate"));
        Assert.Equal(["show", "restore", "activate"], calls);
        calls.Clear();
        // The first argument tells whether the window is minimized; only then is restore called,
        // and activate always comes last.
        WindowActivation.Activate(false, () => calls.Add("show"), () => calls.Add("restore"), () => calls.Add("activate"));
        Assert.Equal(["show", "activate"], calls);
    }

    [Fact]
    public void WebViewRuntimeIsInstalledOnlyWithANonZeroVersion()
    {
        Assert.True(WebViewRuntimePolicy.IsInstalled("131.0.2903.70"));
        Assert.False(WebViewRuntimePolicy.IsInstalled(null));
        Assert.False(WebViewRuntimePolicy.IsInstalled("0.0.0.0"));
    }
}
