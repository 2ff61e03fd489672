/*
 * Installs, updates and uninstalls a per-user Windows application from a zip payload embedded in
 * this executable, either silently from command-line switches or through a setup window, and can
 * also render that window to a PNG. Install unpacks the payload into a temporary stage folder,
 * checks it, installs WebView2 if needed, writes a manifest of every relative path, then copies
 * into the target while backing up what it overwrites so a failure can be rolled back. The
 * manifest in the target and the uninstall registry key are the state that later runs share. Later
 * installs read the manifest to delete files that are no longer shipped, and Uninstall deletes
 * only the files it lists.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Microsoft.Win32;
using Civ7Trainer.Core;

static class Program {
    internal const string AppName = "Civ VII Rundenkompass";
    internal const string Version = "2.2.0";
    /// <summary>
    /// Manifest file kept in the target folder: line one is Marker, line two the target path, and
    /// the remaining lines are relative paths, including the manifest itself.
    /// </summary>
    const string Manifest = "imperium-installed-files.txt";
    const string Marker = "CIV7-IMPERIUM-INSTALL-V1";
    const string RegistryPath = @"Software\Microsoft\Windows\CurrentVersion\Uninstall\Civ7Imperium";
    /// <summary>
    /// Defaults to English unless the UI culture is German; Main's switches can override it
    /// afterwards.
    /// </summary>
    internal static bool English = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName != "de";
    internal static string T(string de, string en) => English ? en : de;
    static string OwnExe => Assembly.GetExecutingAssembly().Location;
    internal static string DefaultTarget => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Programs", "Civ7Imperium");

    [STAThread]
    static int Main(string[] args) {
        // --german is checked second, so it wins when both switches are given.
        if (args.Contains("--english")) English = true;
        if (args.Contains("--german")) English = false;
        var quiet = args.Contains("--quiet");
        var uninstall = args.Contains("--uninstall");
        try {
            if (!Environment.Is64BitOperatingSystem || Environment.OSVersion.Version.Major < 10)
                throw new InvalidOperationException(T("Windows 10 oder 11 (64 Bit) wird benötigt.", "Windows 10 or 11 (64-bit) is required."));
            // The target is chosen in this order: --target, then the InstallLocation of an
            // existing registration, then the default folder under local application data.
            var target = NormalizeTarget(Option(args, "--target") ?? InstalledTarget() ?? DefaultTarget);
            var parent = Option(args, "--parent");
            // A relaunched uninstaller gets --parent and waits up to 15 seconds for that process
            // to exit so the installed Uninstall.exe is no longer locked; an ArgumentException
            // from GetProcessById means the parent has already exited. A non-numeric value makes
            // int.Parse throw, and the outer catch handles that.
            if (parent != null) {
                try { using (var process = Process.GetProcessById(int.Parse(parent))) if (!process.WaitForExit(15000)) throw new IOException(T("Deinstallation wartet noch auf das ursprüngliche Fenster.", "Setup is still waiting for the original application to close.")); }
                catch (ArgumentException) { }
            }
            // An uninstaller running from inside the target cannot delete its own file, so it
            // copies itself to the temp folder, starts the copy with the same target and its own
            // PID, and exits. The copy's path is outside the target, so it does not relaunch
            // again.
            if (uninstall && OwnExe.StartsWith(target + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase)) {
                var temp = Path.Combine(Path.GetTempPath(), "Civ7Imperium-Uninstall-" + Guid.NewGuid().ToString("N") + ".exe");
                File.Copy(OwnExe, temp);
                Process.Start(new ProcessStartInfo(temp, "--uninstall --target " + Quote(target) + " --parent " + Process.GetCurrentProcess().Id + (quiet ? " --quiet" : "")) { UseShellExecute = false });
                return 0;
            }
            // Quiet mode shows no window and ignores progress text. It creates the Start menu
            // shortcut unless --no-shortcuts is given, and the desktop shortcut only with
            // --desktop.
            if (quiet) {
                if (uninstall) Uninstall(target, _ => { });
                else {
                    Install(target, !args.Contains("--no-shortcuts"), args.Contains("--desktop"), _ => { });
                    if (args.Contains("--relaunch"))
                        Process.Start(new ProcessStartInfo(Path.Combine(target, "Civ7Trainer.exe")) { UseShellExecute = true, WindowStyle = ProcessWindowStyle.Normal });
                }
                return 0;
            }
            // Created before either branch below builds a SetupWindow.
            var app = new Application();
            var preview = Option(args, "--preview");
            // --preview writes a 600×565 PNG of the window's content to the given path without
            // ever showing the window.
            if (preview != null) {
                var window = new SetupWindow(target, uninstall);
                // The content is detached because an element can have only one parent; the Border
                // then supplies the background, foreground and font values that the content would
                // otherwise inherit from the window.
                var root = (FrameworkElement)window.Content;
                window.Content = null;
                var host = new Border { Background = window.Background, Child = root };
                TextElement.SetForeground(host, window.Foreground);
                TextElement.SetFontFamily(host, window.FontFamily);
                TextElement.SetFontSize(host, window.FontSize);
                // Measure, arrange and layout are run by hand because the host is never placed in
                // a shown window; without them it would render at zero size.
                host.Measure(new Size(600, 565));
                host.Arrange(new Rect(0, 0, 600, 565));
                host.UpdateLayout();
                // At 96 DPI one pixel equals one device-independent unit, so the bitmap matches
                // the 600×565 layout exactly.
                var bitmap = new RenderTargetBitmap(600, 565, 96, 96, PixelFormats.Pbgra32);
                bitmap.Render(host);
                var png = new PngBitmapEncoder();
                png.Frames.Add(BitmapFrame.Create(bitmap));
                using (var stream = File.Create(preview)) png.Save(stream);
                return 0;
            }
            app.Run(new SetupWindow(target, uninstall));
            return 0;
        } catch (Exception e) {
            // Every failure is logged and gives exit code 1; a message box appears only when not
            // quiet.
            Log("ERROR: " + e);
            if (!quiet) MessageBox.Show(e.Message, AppName, MessageBoxButton.OK, MessageBoxImage.Error);
            return 1;
        }
    }
    /// <summary>
    /// Returns the argument after the first occurrence of key, or null if key is absent, e.g.
    /// ["--target", "D:\\X"] gives "D:\\X". Throws if key is the last argument.
    /// </summary>
    static string Option(string[] args, string key) {
        int i = Array.IndexOf(args, key);
        if (i < 0) return null;
        if (i + 1 >= args.Length) throw new ArgumentException(T("Wert fehlt für ", "Missing value for ") + key);
        return args[i + 1];
    }
    /// <summary>
    /// Embedded double quotes are removed, not escaped, before wrapping the value in quotes.
    /// </summary>
    static string Quote(string value) => "\"" + value.Replace("\"", "") + "\"";
    /// <summary>
    /// Returns the full path with any trailing separator trimmed. Paths shorter than five
    /// characters and drive roots are refused, e.g. "C:\\" becomes "C:" and is rejected, while
    /// "C:\\ab" is accepted. An existing target that is a reparse point is also refused.
    /// </summary>
    static string NormalizeTarget(string path) {
        var full = Path.GetFullPath(path).TrimEnd(Path.DirectorySeparatorChar);
        if (full.Length < 5 || string.Equals(full, Path.GetPathRoot(full).TrimEnd('\\'), StringComparison.OrdinalIgnoreCase)) throw new IOException(T("Ungültiger Installationsordner.", "Invalid installation folder."));
        if (Directory.Exists(full) && (File.GetAttributes(full) & FileAttributes.ReparsePoint) != 0) throw new IOException(T("Der Installationsordner darf keine Verzeichnisverknüpfung sein.", "The installation folder must not be a directory link."));
        return full;
    }
    /// <summary>
    /// Resolves a relative path under root and refuses rooted paths, ".." segments and results
    /// outside root. It then walks upward from the file and rejects any existing component that is
    /// a reparse point. For root C:\\T and "a\\b.txt" it checks C:\\T\\a\\b.txt and then C:\\T\\a,
    /// and stops at root itself.
    /// </summary>
    static string SafeFile(string root, string relative) {
        if (Path.IsPathRooted(relative) || relative.Split('\\', '/').Any(p => p == "..")) throw new IOException(T("Ungültiger Paketpfad.", "Invalid package path."));
        var full = Path.GetFullPath(Path.Combine(root, relative));
        if (!full.StartsWith(root.TrimEnd('\\') + "\\", StringComparison.OrdinalIgnoreCase)) throw new IOException(T("Datei liegt außerhalb des Installationsordners.", "File is outside the installation folder."));
        for (var path = full; path.Length > root.Length; path = Path.GetDirectoryName(path)) if ((Directory.Exists(path) || File.Exists(path)) && (File.GetAttributes(path) & FileAttributes.ReparsePoint) != 0) throw new IOException(T("Verknüpfung im Installationspfad: ", "Link in installation path: ") + path);
        return full;
    }
    /// <summary>
    /// Returns an empty list when no manifest exists, which is the fresh-install case. Otherwise
    /// the marker and the stored target must match, and every entry is validated with SafeFile
    /// before any entry is returned.
    /// </summary>
    static List<string> ReadManifest(string target) {
        var manifest = Path.Combine(target, Manifest);
        if (!File.Exists(manifest)) return new List<string>();
        var lines = File.ReadAllLines(manifest, System.Text.Encoding.UTF8);
        if (lines.Length < 2 || lines[0] != Marker || !string.Equals(lines[1], target, StringComparison.OrdinalIgnoreCase)) throw new IOException(T("Installationsnachweis passt nicht zu diesem Ordner.", "Installation manifest does not match this folder."));
        foreach (var p in lines.Skip(2)) SafeFile(target, p);
        return lines.Skip(2).ToList();
    }
    /// <summary>
    /// Null when the uninstall key is missing or InstallLocation is not a string.
    /// </summary>
    static string InstalledTarget() {
        using (var key = Registry.CurrentUser.OpenSubKey(RegistryPath)) return key == null ? null : key.GetValue("InstallLocation") as string;
    }
    /// <summary>
    /// Refuses only if a running Civ7Trainer comes from this target's executable. Processes whose
    /// main module cannot be read (Win32Exception) or that have already exited
    /// (InvalidOperationException) are skipped.
    /// </summary>
    static void RequireClosed(string target) {
        foreach (var process in Process.GetProcessesByName("Civ7Trainer")) using (process) {
            try { if (string.Equals(process.MainModule.FileName, Path.Combine(target, "Civ7Trainer.exe"), StringComparison.OrdinalIgnoreCase)) throw new IOException(T("Bitte im Rundenkompass-Traymenü Beenden wählen und anschließend erneut versuchen.", "Choose Quit from the Rundenkompass tray menu, then try again.")); }
            catch (System.ComponentModel.Win32Exception) { }
            catch (InvalidOperationException) { }
        }
    }
    /// <summary>
    /// Looks in both hives and both registry views; the "pv" value, which may be null, is judged by
    /// WebViewRuntimePolicy.IsInstalled.
    /// </summary>
    static bool HasWebViewRuntime() {
        foreach (var hive in new[] { RegistryHive.CurrentUser, RegistryHive.LocalMachine }) foreach (var view in new[] { RegistryView.Registry32, RegistryView.Registry64 }) using (var root = RegistryKey.OpenBaseKey(hive, view)) using (var key = root.OpenSubKey(@"Software\Microsoft\EdgeUpdate\Clients\{F3017226-FE2A-4295-8BDF-00C3A9A7E4C5}"))
            if (key != null && WebViewRuntimePolicy.IsInstalled(key.GetValue("pv") as string)) return true;
        return false;
    }
    /// <summary>
    /// Runs the bundled offline installer from the stage folder and waits up to five minutes.
    /// Success is judged by checking the registry again, and the exit code is only reported. This
    /// runs before the target is touched, so the message saying nothing changed holds.
    /// </summary>
    static void EnsureWebViewRuntime(string stage, Action<string> progress) {
        if (HasWebViewRuntime()) return;
        progress(T("Microsoft Edge WebView2 wird aus dem Offline-Paket installiert …", "Installing Microsoft Edge WebView2 from the offline package …"));
        using (var process = Process.Start(new ProcessStartInfo(Path.Combine(stage, "runtime", "MicrosoftEdgeWebView2RuntimeInstallerX64.exe"), "/silent /install") { UseShellExecute = false, CreateNoWindow = true, WindowStyle = ProcessWindowStyle.Hidden })) {
            if (!process.WaitForExit(300000)) throw new IOException(T("WebView2-Installation läuft noch. Nach ihrem Abschluss das Setup erneut starten.", "WebView2 installation is still running. Run setup again after it completes."));
            if (!HasWebViewRuntime()) throw new IOException(T("WebView2 konnte nicht eingerichtet werden (Exit ", "WebView2 could not be installed (exit ") + process.ExitCode + T("). Die bestehende Anwendung wurde nicht verändert.", "). Your existing application has not been changed."));
        }
    }
    internal static void Install(string target, bool startMenu, bool desktop, Action<string> progress) {
        RequireClosed(target);
        var existing = InstalledTarget();
        // Only one install location per user is allowed, matching the single registry key.
        if (existing != null && !string.Equals(existing, target, StringComparison.OrdinalIgnoreCase)) throw new IOException(T("Rundenkompass ist bereits unter ", "Rundenkompass is already installed in ") + existing + T(" installiert. Diese Installation zuerst deinstallieren.", ". Uninstall that installation first."));
        // A non-empty folder without a manifest is refused, so no unrelated files get overwritten
        // or listed for later deletion.
        if (Directory.Exists(target) && Directory.EnumerateFileSystemEntries(target).Any() && !File.Exists(Path.Combine(target, Manifest))) throw new IOException(T("Der Zielordner enthält fremde Dateien. Bitte einen leeren Ordner verwenden.", "The target folder contains unrelated files. Please choose an empty folder."));
        // The previous manifest's entries; files listed there but not shipped now are deleted in
        // the copy loop.
        var old = ReadManifest(target);
        var stage = Path.Combine(Path.GetTempPath(), "Civ7Imperium-Stage-" + Guid.NewGuid().ToString("N"));
        var backup = Path.Combine(Path.GetTempPath(), "Civ7Imperium-Backup-" + Guid.NewGuid().ToString("N"));
        // Paths whose target state may already have changed, in processing order, so the catch
        // block can undo them in reverse.
        var finished = new List<string>();
        try {
            progress(T("Anwendung und .NET-Laufzeit werden entpackt …", "Extracting application and .NET runtime …"));
            Directory.CreateDirectory(stage); Directory.CreateDirectory(backup);
            using (var data = Assembly.GetExecutingAssembly().GetManifestResourceStream("Civ7Payload"))
            {
                if (data == null) throw new IOException(T("Installationspaket fehlt.", "Installation package missing."));
                // Zip entry names are validated against the stage folder; an entry with an empty
                // Name is a directory.
                using (var archive = new ZipArchive(data, ZipArchiveMode.Read)) foreach (var entry in archive.Entries) {
                    var dest = SafeFile(stage, entry.FullName);
                    if (string.IsNullOrEmpty(entry.Name)) Directory.CreateDirectory(dest);
                    else { Directory.CreateDirectory(Path.GetDirectoryName(dest)); using (var input = entry.Open()) using (var output = File.Create(dest)) input.CopyTo(output); }
                }
            }
            using (var data = Assembly.GetExecutingAssembly().GetManifestResourceStream("Civ7Uninstaller")) using (var output = File.Create(Path.Combine(stage, "Uninstall.exe"))) data.CopyTo(output);
            // Required files are checked before anything in the target is changed.
            foreach (var p in new[] { "Civ7Trainer.exe", "coreclr.dll", "hostfxr.dll", "hostpolicy.dll", "PresentationFramework.dll", @"runtime\node.exe", @"Companion\server.cjs", @"Companion\coach-runner.cjs" }) if (!File.Exists(Path.Combine(stage, p))) throw new IOException(T("Paket unvollständig: ", "Incomplete package: ") + p);
            EnsureWebViewRuntime(stage, progress);
            // Relative paths are made by cutting the stage prefix plus one separator, e.g.
            // stage\\runtime\\node.exe becomes runtime\\node.exe.
            var files = Directory.GetFiles(stage, "*", SearchOption.AllDirectories).Select(p => p.Substring(stage.Length + 1)).ToList();
            var manifest = Path.Combine(stage, Manifest);
            // The manifest is written into the stage folder after it has been listed and names
            // itself last; adding it to files afterwards makes the loop copy it too.
            File.WriteAllLines(manifest, new[] { Marker, target }.Concat(files).Concat(new[] { Manifest }), System.Text.Encoding.UTF8);
            files.Add(Manifest);
            Directory.CreateDirectory(target);
            progress(T("Dateien werden installiert …", "Installing files …"));
            // Each path in the case-insensitive union of new and old files is first backed up if
            // present, then recorded, then replaced or deleted. Because the backup is made before
            // the record, a rollback always finds the backup of any recorded path that existed,
            // e.g. an obsolete old a.dll is backed up, deleted, and restored on failure.
            foreach (var relative in files.Concat(old).Distinct(StringComparer.OrdinalIgnoreCase)) {
                var dest = SafeFile(target, relative);
                // The backup folder is new for each run and the paths are distinct, so Copy
                // without overwrite cannot collide.
                if (File.Exists(dest)) { var back = SafeFile(backup, relative); Directory.CreateDirectory(Path.GetDirectoryName(back)); File.Copy(dest, back); }
                finished.Add(relative);
                if (files.Contains(relative)) { Directory.CreateDirectory(Path.GetDirectoryName(dest)); File.Copy(SafeFile(stage, relative), dest, true); }
                else if (File.Exists(dest)) File.Delete(dest);
            }
            progress(T("Startmenü und Deinstallation werden eingerichtet …", "Setting up Start menu and uninstaller …"));
            if (startMenu) Shortcut(StartMenuPath(), target);
            if (desktop) Shortcut(DesktopPath(), target);
            // The uninstall entry lives under the current user. Both uninstall commands pass
            // --target, so the uninstaller acts on this location whatever the registry holds
            // later.
            using (var key = Registry.CurrentUser.CreateSubKey(RegistryPath)) {
                key.SetValue("DisplayName", AppName); key.SetValue("DisplayVersion", Version); key.SetValue("Publisher", "Rundenkompass – persönliches Hilfsprogramm");
                key.SetValue("InstallLocation", target); key.SetValue("DisplayIcon", Path.Combine(target, "Civ7Trainer.exe"));
                key.SetValue("UninstallString", Quote(Path.Combine(target, "Uninstall.exe")) + " --uninstall --target " + Quote(target));
                key.SetValue("QuietUninstallString", Quote(Path.Combine(target, "Uninstall.exe")) + " --uninstall --quiet --target " + Quote(target));
                key.SetValue("NoModify", 1, RegistryValueKind.DWord); key.SetValue("NoRepair", 1, RegistryValueKind.DWord);
                // Total size of the installed files, in kilobytes.
                key.SetValue("EstimatedSize", (int)(files.Sum(f => new FileInfo(SafeFile(target, f)).Length) / 1024), RegistryValueKind.DWord);
            }
            Log("INSTALL OK: " + target);
        } catch {
            foreach (var relative in finished.AsEnumerable().Reverse()) {
                var back = SafeFile(backup, relative); var dest = SafeFile(target, relative);
                if (File.Exists(back)) File.Copy(back, dest, true); else if (File.Exists(dest)) File.Delete(dest);
            }
            throw;
        } finally {
            DeleteOwnedTemporary(stage, "Civ7Imperium-Stage-"); DeleteOwnedTemporary(backup, "Civ7Imperium-Backup-");
        }
    }
    /// <summary>
    /// Recursive delete only for a path under the temp folder whose name starts with the expected
    /// prefix.
    /// </summary>
    static void DeleteOwnedTemporary(string path, string prefix) {
        var root = Path.GetFullPath(Path.GetTempPath()).TrimEnd('\\') + "\\"; var full = Path.GetFullPath(path);
        if (!full.StartsWith(root, StringComparison.OrdinalIgnoreCase) || !Path.GetFileName(full).StartsWith(prefix, StringComparison.Ordinal)) throw new IOException(T("Ungültiger temporärer Ordner.", "Invalid temporary folder."));
        if (Directory.Exists(full)) Directory.Delete(full, true);
    }
    /// <summary>
    /// Deletes only the files listed in the manifest, so files the user added stay. The manifest is
    /// deleted last, so an earlier failure leaves it in place for a retry.
    /// </summary>
    internal static void Uninstall(string target, Action<string> progress) {
        RequireClosed(target);
        var files = ReadManifest(target);
        if (files.Count == 0) throw new IOException(T("Keine gültige Rundenkompass-Installation in diesem Ordner gefunden.", "No valid Rundenkompass installation found in this folder."));
        progress(T("Installierte Programmdateien werden entfernt …", "Removing installed application files …"));
        foreach (var relative in files.Where(f => f != Manifest)) { var path = SafeFile(target, relative); if (File.Exists(path)) File.Delete(path); }
        File.Delete(Path.Combine(target, Manifest));
        // Ordering by descending length removes child directories before their parents; each
        // directory is deleted only when empty.
        foreach (var dir in files.Select(f => Path.GetDirectoryName(SafeFile(target, f))).Distinct().OrderByDescending(p => p.Length))
            if (Directory.Exists(dir) && !Directory.EnumerateFileSystemEntries(dir).Any()) Directory.Delete(dir);
        if (Directory.Exists(target) && !Directory.EnumerateFileSystemEntries(target).Any()) Directory.Delete(target);
        RemoveOwnedShortcut(StartMenuPath(), target); RemoveOwnedShortcut(DesktopPath(), target);
        // The registry key, the Run value and the shortcuts are removed only when they point at
        // this target.
        if (string.Equals(InstalledTarget(), target, StringComparison.OrdinalIgnoreCase)) Registry.CurrentUser.DeleteSubKeyTree(RegistryPath, false);
        using (var run = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Run", true)) {
            var value = run == null ? null : run.GetValue("Civ7Rundenkompass") as string;
            if (value != null && value.StartsWith(Quote(Path.Combine(target, "Civ7Trainer.exe")), StringComparison.OrdinalIgnoreCase)) run.DeleteValue("Civ7Rundenkompass", false);
        }
        Log("UNINSTALL OK: " + target + "; Benutzerdateien wurden beibehalten.");
    }
    static string StartMenuPath() => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Programs), "Civ VII Rundenkompass.lnk");
    static string DesktopPath() => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory), "Civ VII Rundenkompass.lnk");
    /// <summary>
    /// Uses the WScript.Shell COM object through late binding. CreateShortcut returns a link object
    /// for the path, and Save writes the .lnk file. Both COM objects are released in finally.
    /// </summary>
    static void Shortcut(string path, string target) {
        dynamic shell = Activator.CreateInstance(Type.GetTypeFromProgID("WScript.Shell"));
        dynamic link = shell.CreateShortcut(path);
        try {
            link.TargetPath = Path.Combine(target, "Civ7Trainer.exe"); link.WorkingDirectory = target;
            link.Description = AppName; link.IconLocation = Path.Combine(target, "Civ7Trainer.exe") + ",0"; link.Save();
        } finally { Marshal.FinalReleaseComObject(link); Marshal.FinalReleaseComObject(shell); }
    }
    /// <summary>
    /// Deletes the shortcut only when its target is this install's executable, so a shortcut to
    /// another install is left alone.
    /// </summary>
    static void RemoveOwnedShortcut(string path, string target) {
        if (!File.Exists(path)) return;
        dynamic shell = Activator.CreateInstance(Type.GetTypeFromProgID("WScript.Shell"));
        dynamic link = shell.CreateShortcut(path);
        try { if (string.Equals((string)link.TargetPath, Path.Combine(target, "Civ7Trainer.exe"), StringComparison.OrdinalIgnoreCase)) File.Delete(path); }
        finally { Marshal.FinalReleaseComObject(link); Marshal.FinalReleaseComObject(shell); }
    }
    /// <summary>
    /// Appends a line with a sortable timestamp to installer.log. Every exception is swallowed, so
    /// a logging failure never replaces the error that Main is reporting.
    /// </summary>
    internal static void Log(string message) {
        try { var dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Civ7Imperium"); Directory.CreateDirectory(dir); File.AppendAllText(Path.Combine(dir, "installer.log"), DateTime.Now.ToString("s") + " " + message + Environment.NewLine); } catch { }
    }
}
