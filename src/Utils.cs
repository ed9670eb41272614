/*
 * Static helpers for splitting and joining the 16-bit halves of an int, converting between byte
 * buffers and text in which four single byte values stand for Ω and μ, checking path shapes,
 * listing a folder tree, loading a COM port's settings from the registry and cutting a file down
 * to its tail. Apart from WalkFolders calling AppendSlash, the methods stand alone and share only
 * the UTF-8 encoder that both conversions create on first use.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Ports;
using System.Text;
using Microsoft.Win32;

internal class Utils
{
    static UTF8Encoding m_enc;

    public const byte OmegaPro = 0x91;
    public const byte OmegaSolo = 0xF4;
    public const byte MuPro = 0xB5;
    public const byte MuSolo = 0xE4;
    public const char Omega = 'Ω';
    public const char Mu = 'μ';
    public const byte ACK = 6;

    public static int HiWord(int number)
    {
        // A negative number keeps its sign through the arithmetic shift, so 0xFFFE0003 gives -2,
        // while a non-negative one is masked, so 0x00020003 gives 2.
        if ((number & 0x80000000) == 0x80000000)
        {
            return (number >> 16);
        }

        return ((number >> 16) & 0xFFFF);
    }

    public static int LoWord(int number)
    {
        // Always 0 to 65535; MakeLong(LoWord(n), HiWord(n)) rebuilds n, e.g. 3 and -2 give
        // 0xFFFE0003.
        return (number & 0xFFFF);
    }

    public static int MakeLong(int LoWord, int HiWord)
    {
        return (HiWord << 16) | (LoWord & 0xffff);
    }

    //--------------- Conversion ---------------------//

    public static string ByteArrayToString(byte[] array)
    {
        if (m_enc == null)
        {
            m_enc = new UTF8Encoding();
        }

        int length = 0;

        List<int> OmegaPos = new List<int>();
        List<int> muPos = new List<int>();
        List<byte> bytes = new List<byte>();

        // ACK bytes are dropped wherever they appear and the first zero ends the text, so trailing
        // zero padding is ignored.
        foreach (byte b in array)
        {   
            if (b != Utils.ACK)
            {
                if (b == 0)
                {
                    break;
                }

                // Positions count kept bytes and are reused as char indexes below, which line up
                // while each earlier byte decodes to one char, as ASCII does. Example: 06 41 F4 42
                // 00 43 keeps A, F4 and B, marks position 1 and gives "AΩB".
                if (b == OmegaPro || b == OmegaSolo)
                {
                    OmegaPos.Add(length);
                }
                else if (b == MuSolo || b == MuPro)
                {
                    muPos.Add(length);
                }

                bytes.Add(b);
                length++;
            }
        }

        char[] chars = m_enc.GetChars(bytes.ToArray(), 0, length);

        foreach (int omegapos in OmegaPos)
        {
            chars[omegapos] = Omega;
        }

        foreach (int mupos in muPos)
        {
            chars[mupos] = Mu;
        }

        return new string(chars);
    }

    public static byte[] StringToByteArray(string str, int size)
    {
        if (m_enc == null)
        {
            m_enc = new UTF8Encoding();
        }

        // size counts chars before encoding: "AB" with size 4 gives 41 42 00 00, but longer text
        // is not cut and each non-ASCII char adds extra bytes.
        return m_enc.GetBytes(str.PadRight(size, '\0'));
    }

    public static bool ValidateFilePath(string path, bool RequireDirectory, bool IncludeFileName, bool RequireFileName=false)
    {
       if (String.IsNullOrEmpty(path))
       {
          return false;
       }

        string root = null;
        string dir = null;
        string file = null;

        try
        {
           root = Path.GetPathRoot(path);
           dir = Path.GetDirectoryName(path);
           if (IncludeFileName)
           {
              file = Path.GetFileName(path);
           }
        }
        catch (ArgumentException)
        {
           return false;
        }
        
        // A relative path such as "x.nxdat" has no root, and a bare root such as "C:\" has no
        // directory part, so both fail.
        if (String.IsNullOrEmpty(root))
        {
           return false;
        }

        if (String.IsNullOrEmpty(dir))
        {
           return false;
        }

        // file is set only when IncludeFileName is true, so RequireFileName without it returns
        // false.
        if (RequireFileName)
        {
            if (String.IsNullOrEmpty(file))
            {
                return false;
            }

            if (file.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
            {
                return false;
            }
        }

        // Passes "C:\a\b.txt" (directory "C:\a") but fails "C:b.txt", whose directory "C:" has no
        // backslash.
        if (RequireDirectory)
        {
            if (dir.IndexOf('\\') == -1)
            {
                return false;
            }
       }

       return true;
    }

    /// <summary>
    /// Returns 1 for an empty start folder or when this level cannot be listed, 2 for a null list,
    /// else 0. Folders are added depth first as full paths, each before its own subfolders;
    /// recursive results are ignored, so an unreadable subfolder is listed without its contents and
    /// the walk goes on.
    /// </summary>
    public static int WalkFolders(string startFolder, List<string> folderList)
    {
        if (startFolder.Length == 0)
        {
            return 1;
        }

        if (folderList == null)
        {
            return 2;
        }

        // Walk all sub folders within the startFolder.
        DirectoryInfo startFolderInfo = new DirectoryInfo(startFolder);

        try
        {
            DirectoryInfo[] directories = startFolderInfo.GetDirectories("*.*");
            for (int x = 0; x < directories.Length; x++)
            {
                // Process all folders at this level
                string folder = startFolder;
                AppendSlash(ref folder);
                folder += directories[x].Name;

                // Add folder to the end of list, maintaining alpha order for each tree.
                folderList.Add(folder);

                // Recursively call all lower directories.
                WalkFolders(folder, folderList);
            }
        }
        catch
        {
            return 1;
        }

        return 0;
    }

    public static int AppendSlash(ref string folder)
    {
        // Returns -1 for an empty string; otherwise "C:\data" becomes "C:\data\" and a path
        // already ending in a backslash is kept.
        int length = folder.Length;
        if (length < 1)
        {
            return -1;
        }

        if (folder[length - 1] != '\\')
        {
            folder = folder + "\\";
        }

        return 0;
    }

    public static void ReadCommSettingsFromDeviceManager(ref SerialPort port)
    {
        // in device manager, we should find the following directory and read the port settings
        // HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows NT\CurrentVersion\Ports

        if (port != null && port.PortName != null)
        {
            RegistryKey parentKey = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\Windows NT\\CurrentVersion\\Ports");
            if (parentKey != null)
            {
                // Values here are named after the port plus a colon, such as "COM1:", and hold
                // text like "9600,n,8,1": baud rate, parity, data bits, stop bits.
                object settings = parentKey.GetValue(port.PortName+":");
                parentKey.Close();
                if (settings != null)
                {
                    string[] values = settings.ToString().Split(new char[] { ',' });
                    for (int index = 0; index < values.Length; index++)
                    {
                        values[index] = values[index].Trim();
                    }

                    port.BaudRate = Convert.ToInt32(values[0]);

                    // Only the first letter of the parity field counts; any letter other than n,
                    // o, e, m or s leaves parity unchanged.
                    switch (values[1].ToLower()[0])
                    {
                        case 'n':
                            port.Parity = Parity.None;
                            break;
                        case 'o':
                            port.Parity = Parity.Odd;
                            break;
                        case 'e':
                            port.Parity = Parity.Even;
                            break;
                        case 'm':
                            port.Parity = Parity.Mark;
                            break;
                        case 's':
                            port.Parity = Parity.Space;
                            break;
                    }

                    port.DataBits = Convert.ToInt32(values[2]);

                    // Code 3 means one and a half stop bits; codes outside 0 to 3 leave StopBits
                    // unchanged.
                    switch (Convert.ToInt32(values[3]))
                    {
                        case 0:
                            port.StopBits = StopBits.None;
                            break;
                        case 1:
                            port.StopBits = StopBits.One;
                            break;
                        case 2:
                            port.StopBits = StopBits.Two;
                            break;
                        case 3:
                            port.StopBits = StopBits.OnePointFive;
                            break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Keeps about the last newSize bytes, starting after the first line break in that tail so only
    /// whole lines remain; a file no larger than newSize is untouched. Returns 1 if the file is
    /// missing or a step throws, else 0.
    /// </summary>
    public static int ResizeFile(string filename, uint newSize)
    {
        FileInfo fileInfo = new FileInfo(filename);
        if (!fileInfo.Exists)
        {
            return 1;
        }

        long length = fileInfo.Length;

        // only care about trimming
        if (newSize < length)
        {
            try
            {
                // The original is renamed to a fixed temp name in its own folder, and the trimmed
                // copy is written under the original name.
                string TempFile = Path.GetDirectoryName(filename) + "\\_temp_.temp";
                if (File.Exists(TempFile))
                {
                    File.Delete(TempFile);
                }

                File.Move(filename, TempFile);

                FileStream readFile = new FileStream(TempFile, FileMode.Open, FileAccess.Read);
                FileStream writeFile = File.Create(filename);

                byte[] buffer = new byte[4096];

                // advance back to the portion that matters
                readFile.Seek(-(long)newSize, SeekOrigin.End);

                // skip until the first end of line
                int current;
                // Example: for 10000 bytes and newSize 4096, reading starts at byte 5904; if the
                // first newline is at 5950, bytes 5951 to 9999 (4049) are kept. With no newline in
                // the tail, the new file is empty.
                do
                {
                    current = readFile.ReadByte();
                    newSize--;
                } while (current != '\n' && current != -1);

                // copy the rest of the file to the new file
                while (true)
                {
                    int read = readFile.Read(buffer, 0, buffer.Length);
                    if (read > 0)
                    {
                        writeFile.Write(buffer, 0, read);
                    }
                    else
                    {
                        break;
                    }
                }

                readFile.Close();
                writeFile.Close();

                File.Delete(TempFile);
            }
            catch
            {
                return 1;
            }
        }

        return 0;
    }
}
