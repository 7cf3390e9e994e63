/*
 * Runs Mono's installutil on Install.dll as a child process, then checks the HKCU Software\Expo
 * ApplicationPath value and a marker file in the system folder. Each test uninstalls first, so it
 * starts with neither present.
 */
using System;
using System.Diagnostics;
using System.IO;
using Microsoft.Win32;
using Xunit;

namespace Install.Tests
{
    // Only installutil drives the On* methods, so each job runs through it as a process.
    public class PreinstallTests
    {
        static readonly string Marker = Environment.GetFolderPath(Environment.SpecialFolder.System) + "\\20100919Project.dll";

        static void InstallUtil(string option)
        {
            // Option is joined straight onto "Install.dll", so a non-empty option must end with a
            // space; "" means install.
            var start = new ProcessStartInfo("mono", "/usr/lib/mono/4.5/installutil.exe " + option + "Install.dll") { UseShellExecute = false, RedirectStandardError = true };
            using (var p = Process.Start(start))
            {
                // Mono's installutil exits 0 even when the installer throws; it reports on stderr.
                Assert.Equal("", p.StandardError.ReadToEnd());
                // Stderr is read to the end before waiting, so a full pipe cannot stall the child.
                p.WaitForExit();
                Assert.Equal(0, p.ExitCode);
            }
        }

        static object ApplicationPath()
        {
            // A missing key yields null, so a null result also means uninstalled.
            using (var key = Registry.CurrentUser.OpenSubKey("Software\\Expo"))
                return key?.GetValue("ApplicationPath");
        }

        [Fact]
        public void InstallCreatesKeyAndMarkerOnlyWhenKeyIsAbsent()
        {
            InstallUtil("/uninstall ");
            InstallUtil("");
            Assert.Equal("001x0", ApplicationPath());
            Assert.True(File.Exists(Marker));

            // The key is still present here, so reinstalling must not recreate the deleted marker.
            File.Delete(Marker);
            InstallUtil("");
            Assert.False(File.Exists(Marker));
            InstallUtil("/uninstall ");
        }

        [Fact]
        public void UninstallRemovesKeyAndMarkerAndSucceedsWithNothingInstalled()
        {
            InstallUtil("/uninstall ");
            InstallUtil("");
            InstallUtil("/uninstall ");
            Assert.Null(ApplicationPath());
            Assert.False(File.Exists(Marker));

            // A second uninstall with nothing installed must still leave stderr empty and exit 0.
            InstallUtil("/uninstall ");
        }
    }
}
