/*
 * Checks the Utils helpers: packing 16-bit words, converting strings and device bytes, path rules,
 * folder walking and its return codes, backslash appending, serial settings from the registry's
 * Ports key, and trimming a file to its last whole lines.
 */
using System.Collections.Generic;
using System.IO;
using System.IO.Ports;
using Xunit;

namespace NX_Security_Utility.Tests
{
    public class UtilsTests
    {
        [Fact]
        public void WordsSplitAndJoin()
        {
            // Low word first: 0x34 becomes the low half and 0x12 the high half, giving 0x12 << 16
            // | 0x34 = 0x120034.
            int number = Utils.MakeLong(0x34, 0x12);

            Assert.Equal(0x120034, number);
            Assert.Equal(0x12, Utils.HiWord(number));
            Assert.Equal(0x34, Utils.LoWord(number));
            // HiWord sign-extends, so 0xFFFF0000 gives -1 rather than 65535.
            Assert.Equal(-1, Utils.HiWord(unchecked((int)0xFFFF0000)));
            // Only the low 16 bits of the low word are kept, so -1 adds 0xFFFF without spilling
            // into the high half.
            Assert.Equal(0x12FFFF, Utils.MakeLong(-1, 0x12));
        }

        [Fact]
        public void StringsAndBytesConvert()
        {
            // Short input is padded with zeros to the requested size, while longer input is kept
            // whole: six bytes for a size of 4.
            Assert.Equal(new byte[] { (byte)'a', (byte)'b', 0, 0 }, Utils.StringToByteArray("ab", 4));
            Assert.Equal(6, Utils.StringToByteArray("abcdef", 4).Length);

            // Reading stops at the first zero byte and ACK is dropped; OmegaPro and MuSolo map to
            // Ω and μ.
            Assert.Equal("OK", Utils.ByteArrayToString(new byte[] { (byte)'O', (byte)'K', Utils.ACK, 0, (byte)'X' }));
            Assert.Equal("5Ω μA", Utils.ByteArrayToString(new byte[] { (byte)'5', Utils.OmegaPro, (byte)' ', Utils.MuSolo, (byte)'A', 0 }));
            Assert.Equal("5Ω", Utils.ByteArrayToString(new byte[] { Utils.ACK, (byte)'5', Utils.OmegaPro, 0 }));
        }

        /// <summary>
        /// Null, empty, relative and root paths all fail; a trailing slash fails when a file name
        /// is required, and /dir/file.txt fails with requireDirectory set and passes with it off.
        /// </summary>
        [Theory]
        [InlineData(null, false, false, false, false)]
        [InlineData("", false, false, false, false)]
        [InlineData("dir/file.txt", false, false, false, false)]
        [InlineData("/", false, false, false, false)]
        [InlineData("/dir/", false, true, true, false)]
        [InlineData("/dir/file.txt", true, true, true, false)]
        [InlineData("/dir/file.txt", false, true, true, true)]
        public void ValidateFilePathFollowsItsRules(string path, bool requireDirectory, bool includeFileName, bool requireFileName, bool expected)
        {
            Assert.Equal(expected, Utils.ValidateFilePath(path, requireDirectory, includeFileName, requireFileName));
        }

        [Fact]
        public void WalkFoldersGoesDepthFirst()
        {
            string start = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(Path.Combine(start, "a", "a1"));
            Directory.CreateDirectory(Path.Combine(start, "b"));
            List<string> folders = new List<string>();

            Assert.Equal(0, Utils.WalkFolders(start, folders));
            Assert.Equal(3, folders.Count);
            // Paths are joined with backslashes, and a1 right after a shows a folder's children
            // come before its next sibling.
            Assert.Equal(folders.IndexOf(start + "\\a") + 1, folders.IndexOf(start + "\\a\\a1"));
            Assert.Contains(start + "\\b", folders);

            // Error codes: 1 for an empty or missing start, 2 for a null list.
            Assert.Equal(1, Utils.WalkFolders("", folders));
            Assert.Equal(2, Utils.WalkFolders(start, null));
            Assert.Equal(1, Utils.WalkFolders(start + "\\missing", folders));
        }

        [Fact]
        public void AppendSlashAddsOneBackslash()
        {
            string folder = "dir";
            string empty = "";

            Assert.Equal(0, Utils.AppendSlash(ref folder));
            Assert.Equal(0, Utils.AppendSlash(ref folder));
            Assert.Equal("dir\\", folder);
            Assert.Equal(-1, Utils.AppendSlash(ref empty));
        }

        [Fact]
        public void ReadsPortSettingsFromTheRegistry()
        {
            TestRegistry.SetValue(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion\Ports", "COM1:", "19200,e,7,2");
            SerialPort port = new SerialPort("COM1");
            SerialPort other = new SerialPort("COM2");
            other.BaudRate = 4800;

            // COM2 has no Ports entry, so its settings, here BaudRate 4800, stay as they were.
            Utils.ReadCommSettingsFromDeviceManager(ref port);
            Utils.ReadCommSettingsFromDeviceManager(ref other);

            Assert.Equal(19200, port.BaudRate);
            Assert.Equal(Parity.Even, port.Parity);
            Assert.Equal(7, port.DataBits);
            Assert.Equal(StopBits.Two, port.StopBits);
            Assert.Equal(4800, other.BaudRate);
        }

        [Fact]
        public void ResizeFileKeepsWholeLastLines()
        {
            string longFile = Path.GetTempFileName();
            string shortFile = Path.GetTempFileName();
            File.WriteAllText(longFile, "one\ntwo\nthree\n");
            File.WriteAllText(shortFile, "one\n");

            // The last 8 of 14 bytes start inside two, so the kept text moves to the next line
            // start, three plus its newline; the 4-byte file stays and a missing one gives 1.
            Assert.Equal(0, Utils.ResizeFile(longFile, 8));
            Assert.Equal(0, Utils.ResizeFile(shortFile, 8));
            Assert.Equal(1, Utils.ResizeFile(longFile + ".missing", 8));
            Assert.Equal("three\n", File.ReadAllText(longFile));
            Assert.Equal("one\n", File.ReadAllText(shortFile));
        }
    }
}
