using System;
using System.IO;
using Microsoft.Win32;
using Xunit;

// The tests share one registry folder.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace NX_Security_Utility.Tests
{
    static class TestRegistry
    {
        public const string SecurityKey = @"SOFTWARE\Lorvelio\NX Reg";
        public const string SecurityValue = "NX Reg";

        static TestRegistry()
        {
            // Mono reads this at the first registry call: the tests' own folder, never the machine's.
            string folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "registry");
            if (Directory.Exists(folder))
            {
                Directory.Delete(folder, true);
            }
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", folder);
        }

        public static void SetValue(string keyPath, string name, object value)
        {
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(keyPath))
            {
                key.SetValue(name, value);
            }
        }

        // Recreates the key holding only this security value; null leaves the key removed.
        public static void SetSecurityValue(byte[] value)
        {
            Registry.LocalMachine.DeleteSubKeyTree(SecurityKey, false);
            if (value != null)
            {
                SetValue(SecurityKey, SecurityValue, value);
            }
        }

        public static byte[] GetSecurityValue()
        {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(SecurityKey))
            {
                return key == null ? null : (byte[])key.GetValue(SecurityValue);
            }
        }
    }
}
