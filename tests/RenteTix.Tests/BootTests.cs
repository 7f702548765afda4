/*
 * Checks how Boot resolves a configured folder and how InitGdal extends the process environment.
 * Both tests share process-wide variables, so they sit in a collection that xUnit never runs in
 * parallel with other tests.
 */
using System;
using Xunit;
using Zalbetro.Tools;

namespace RenteTix.Tests
{
    /// <summary>
    /// Tests that change the process environment (PATH, GDAL_DRIVER_PATH) run alone.
    /// </summary>
    [CollectionDefinition("Environment", DisableParallelization = true)]
    public class EnvironmentCollection
    {
    }

    [Collection("Environment")]
    public class BootTests
    {
        // The settings come from App.config (copied as RenteTix.Tests.dll.config); a leading "\"
        // in expected means "beside the process".
        [Theory]
        [InlineData("BootTest.Missing", "\\Gdal")]
        [InlineData("BootTest.Empty", "\\Gdal")]
        [InlineData("BootTest.Relative", "\\lib\\gdal")]
        [InlineData("BootTest.Rooted", "/opt/gdal")]
        public void GetConfiguredFolderFollowsTheSetting(string key, string expected)
        {
            // A leading backslash marks a path beside the process, so the process folder is
            // prefixed here; "/opt/gdal" is rooted and is expected unchanged.
            if (expected.StartsWith("\\"))
                expected = Boot.GetCurrentProcessFolder() + expected;
            Assert.Equal(expected, Boot.GetConfiguredFolder(key, "Gdal"));
        }

        [Fact]
        public void InitGdalAddsTheGdalFoldersToPathAndSetsTheDriverPath()
        {
            // PATH and GDAL_DRIVER_PATH are captured first and put back in the finally block,
            // because InitGdal changes them for the whole process and later tests would see the
            // additions.
            string path = Environment.GetEnvironmentVariable("PATH");
            string driverPath = Environment.GetEnvironmentVariable("GDAL_DRIVER_PATH");
            try
            {
                Boot.InitGdal();
                string gdal = Boot.GetConfiguredFolder("GdalLocation", "Gdal");
                Assert.Equal(Boot.GetCurrentProcessFolder() + "\\Gdal", gdal);
                // InitGdal appends the folder, then its Plugins and Net subfolders, to the old
                // PATH, each after a semicolon.
                Assert.Equal(path + ";" + gdal + ";" + gdal + "\\Plugins;" + gdal + "\\Net", Environment.GetEnvironmentVariable("PATH"));
                Assert.Equal(gdal + "\\Plugins;", Environment.GetEnvironmentVariable("GDAL_DRIVER_PATH"));
            }
            finally
            {
                Environment.SetEnvironmentVariable("PATH", path);
                Environment.SetEnvironmentVariable("GDAL_DRIVER_PATH", driverPath);
            }
        }
    }
}
