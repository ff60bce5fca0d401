/*
 * Runs the FlashVersionChecker program's non-public static Main through reflection after writing a
 * Flash Player version string to the local-machine registry, then checks that the exit code
 * matches the expected major version.
 */
using System;
using System.Reflection;
using Microsoft.Win32;
using Xunit;

namespace Tests
{
    public class FlashVersionCheckerTests
    {
        static int RunChecker()
        {
            Type program = Assembly.Load("FlashVersionChecker").GetType("FlashVersionChecker.Program");
            return (int)program.GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { new string[0] });
        }

        [Theory]
        [InlineData("10,2,152,26", 10)]
        [InlineData("9,0,45,0", 9)]
        [InlineData(null, 0)]
        public void ExitCodeIsThePlayersMajorVersion(string recorded, int exitCode)
        {
            RegistryKey key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Macromedia\FlashPlayer");
            // A null case deletes CurrentVersion, and false avoids an error if it is already
            // absent; that case expects 0. Otherwise "10,2,152,26" expects 10, the first
            // comma-separated field.
            if (recorded == null)
                key.DeleteValue("CurrentVersion", false);
            else
                key.SetValue("CurrentVersion", recorded);

            Assert.Equal(exitCode, RunChecker());
        }
    }
}
