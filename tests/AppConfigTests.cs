/*
 * Tests AppConfig's static Data dictionary: import turns "/name=value" arguments into lowercased
 * keys, and importRegistry reads back the string values that set saves under
 * HKCU\SOFTWARE\SolvazaDAV.
 */
using System;
using Microsoft.Win32;
using Xunit;

namespace ElraRix.Tests
{
    public class AppConfigTests
    {
        public AppConfigTests()
        {
            // Data is static and xUnit makes a new instance per test, so clearing it here keeps
            // keys from leaking between tests.
            AppConfig.Data.Clear();
        }

        [Fact]
        public void ImportReadsSwitchesAndAbortsOnARepeatedOne()
        {
            AppConfig.import(new[] { "/Platform=Drive.Example.ORG", "/explore", "Login=skipped", "/Drive=X", "/?" });

            Assert.Equal("Drive.Example.ORG", AppConfig.Data["platform"]);
            Assert.Equal("", AppConfig.Data["explore"]);
            Assert.False(AppConfig.Data.ContainsKey("login"));
            Assert.True(AppConfig.Data.ContainsKey("?"));
            // The four keys are platform, explore, drive and ?; "Login=skipped" has no leading
            // slash, so it is not read.
            Assert.Equal(4, AppConfig.Data.Count);

            // drive is already present from the first call, so the lowercased repeat throws and X
            // stays.
            Assert.Throws<ArgumentException>(() => AppConfig.import(new[] { "/drive=Y" }));
            Assert.Equal("X", AppConfig.Data["drive"]);
        }

        [Fact]
        public void SavedStringValuesComeBackFromTheRegistry()
        {
            // Mono's registry starts without HKCU\SOFTWARE, which Windows always has.
            RegistryKey software = Registry.CurrentUser.CreateSubKey("SOFTWARE");
            // false means no error is raised when the key is absent.
            software.DeleteSubKeyTree("SolvazaDAV", false);
            try
            {
                // On a first start nothing is saved yet: the import reads nothing and doesn't throw.
                AppConfig.importRegistry();
                Assert.Equal(0, AppConfig.Data.Count);

                Assert.True(AppConfig.set("Login", "Jeanne"));
                Assert.True(AppConfig.set("platform", "drive.example.org"));
                software.OpenSubKey("SolvazaDAV", true).SetValue("Explore", 0, RegistryValueKind.DWord);

                AppConfig.importRegistry();

                Assert.Equal("Jeanne", AppConfig.Data["login"]);
                Assert.Equal("drive.example.org", AppConfig.Data["platform"]);
                // Explore was stored as a DWord, so only the two strings written by set come back.
                Assert.False(AppConfig.Data.ContainsKey("explore"));
                Assert.Equal(2, AppConfig.Data.Count);
            }
            finally
            {
                software.DeleteSubKeyTree("SolvazaDAV", false);
            }
        }
    }
}
