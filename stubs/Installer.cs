// Stand-in for the product's installer, which creates the registry key on Windows.
// Creates HKLM SOFTWARE\Lorvelio\NX Reg and sets its value "NX Reg" to security off, through
// the program's own SecurityUtils. Run it under Mono with MONO_REGISTRY_PATH set.
using Microsoft.Win32;

namespace NX_Security_Utility
{
    static class Installer
    {
        static void Main()
        {
            RegistryKey key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Lorvelio\NX Reg");
            // WriteSecurityFilePath only writes a value that is already there (Mono reads an
            // empty one as missing).
            key.SetValue("NX Reg", new byte[] { 0 });
            key.Close();
            SecurityUtils.WriteDisabledSecurityFilePath();
        }
    }
}
