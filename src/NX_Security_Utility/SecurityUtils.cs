using System;
using System.IO;
using System.Windows.Forms;
using System.Collections.Generic;
using Microsoft.Win32;


namespace NX_Security_Utility
{
    /// <summary>
    /// Static helpers for the registry-stored security file path and for the user file. Loaded
    /// users are cached in m_users and shared by all the lookup methods.
    /// </summary>
    class SecurityUtils
    {
        // security registry key path
        static string SecurityRegKey = @"SOFTWARE\Lorvelio\NX Reg";
        // security reg value name
        static string SecurityValueName = "NX Reg";
        // security file path if security turned off
        const string m_disabledFilePath = "%To(}+!v3ggK:23";
        static bool m_encryptionIsOn = true;

        public enum NxUserFields { UserName, UserPwd, UserLvl }
        public enum AccessLevel : int
        {
            None,                           // 0
            Run_Probe,                      // 1
            Open,                           // 2
            Configuration,                  // 3
            Edit_Create_No_Workflow_Edit,   // 4
            Edit_Create,                    // 5
            Admin                           // 6
        }
        byte[] m_disabledFilePathBytes = new byte[] {   0xE0, 0x99, 0xD3, 0x8A, 0xBE, 0xF9, 0x87, 0x6D,
                                                        0xFA, 0x67, 0x4D, 0x42, 0x20, 0x27, 0xEF, 0x95};
        private static List<NxUser> m_users;


        private static AccessLevel StringToAccessLevel(string str)
        {
            AccessLevel access = AccessLevel.None;

            if (null != str)
            {
                try
                {
                    // Only the first character is parsed, so "12" gives level 1. An empty string
                    // or a non-digit throws and is caught, leaving None. A digit above 6, such as
                    // "9", still casts without error to an AccessLevel outside the named values.
                    access = (AccessLevel)Convert.ToInt32(str.Substring(0, 1));
                }
                catch // when the user level is not populated, catch the exception | don't do anything
                {}
            }

            return access;
        }

        public static bool EncryptionIsOn()
        {
            return m_encryptionIsOn;
        }

        public static List<NxUser> GetUsersInfo(string path)
        {
            List<NxUser> users = new List<NxUser>();
            if (ReadFile(path, ref users))
            {
                // The cache is replaced only on a successful read, so a failed read keeps the
                // previous list.
                m_users = users;
                return users;
            }

            return null;
        }

        public static AccessLevel GetUserLevel(string path, string username)
        {
            AccessLevel userLevel = AccessLevel.None;

            if (File.Exists(path))
            {
                // The file is read only when the cache is empty. Once loaded, a different path
                // argument still uses the cached users.
                if (null == m_users || m_users.Count < 1)
                {
                    GetUsersInfo(path);
                }

                // m_users can still be null here if no read has ever succeeded.
                for (int i = 0; null != m_users && i < m_users.Count; i++)
                {
                    // compare the usernames
                    bool ignoreCase = true;
                    // Usernames match case-insensitively; the first match wins.
                    if (string.Compare(m_users[i].m_username, username, ignoreCase) == 0)
                    {
                        userLevel = StringToAccessLevel(m_users[i].m_level);
                        break;
                    }
                }
            }

            return userLevel;
        }

        // read the configuration file path stored in registry.  setting used by database & arc.
        public static bool ReadSecurityFilePath(ref string filePath)
        {
            bool success = false;
            // open the key   
            try //  catch the exception if failing to open key
            {
                RegistryKey key = Registry.LocalMachine.OpenSubKey(SecurityRegKey); 
                if (null != key)
                {
                    object objValue = key.GetValue(SecurityValueName);
                    // The key is closed before the value is used, since only the copied value is
                    // needed.
                    key.Close();
                    if (null != objValue)
                    {
                        byte[] encryptedValue = (byte[])objValue;
                        // decrypt the value before using it
                        string decryptedValue;

                        if (m_encryptionIsOn)
                        {
                            decryptedValue = Encryption.Decrypt(encryptedValue, encryptedValue.Length);
                        }
                        else
                        {
                            decryptedValue = encryptedValue.ToString();
                        }


                        // check to see if the security is turned on
                        if (decryptedValue != m_disabledFilePath)
                        {
                            success = true;
                            filePath = decryptedValue;
                        }
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }


            return success;
        }


        // write the database path (or security file path) value to the registry
        public static bool WriteSecurityFilePath(string filePath)
        {
            bool success = false;
            // open the registry key
            RegistryKey regKey = Registry.LocalMachine.OpenSubKey(SecurityRegKey, true);
            byte[] encryptedData = null;
            // Only an existing value is overwritten; the key or value is never created here.
            if (null != regKey && null != regKey.GetValue(SecurityValueName))
            {
                // encrypt the value before writing to the registry
                if (m_encryptionIsOn)
                {
                    encryptedData = Encryption.Encrypt(filePath);
                }

                regKey.SetValue(SecurityValueName, encryptedData);       // write the encrypted path to the registry

                success = true;
            }
            if (null != regKey)
            {
                regKey.Close();
            }

            return success;
        }   // WriteSecurityFilePath

        public static bool WriteDisabledSecurityFilePath()
        {
            // Storing the marker makes ReadSecurityFilePath report security as off.
            return WriteSecurityFilePath(m_disabledFilePath);
        }   // WriteDisabledSecurityFilePath


        // check to see if RegEdit key exists
        // if it does not exist, then there is no point in providing grey box screens in Db and Arc to have the user set security on / off
        public static bool SecurityKeyExists()
        {
            bool success = false;
            RegistryKey regKey = Registry.LocalMachine.OpenSubKey(SecurityRegKey);
            if (null != regKey && null != regKey.GetValue(SecurityValueName))
            {
                success = true;
            }
            if (null != regKey)
            {
                regKey.Close();
            }

            return success;
        }   // SecurityKeyExists

        // validate whether the username input is valid
        public static bool ValidateUser(string path, string username)
        {
            bool success = false;

            // check to make sure the input parameters not null
            if (null != path && null != username)
            {
                // check to see if users list is null, if so populate it
                if (null == m_users || m_users.Count < 1)
                {
                    // A missing file yields an empty list rather than null, so that case falls
                    // through to the loop and finds no user.
                    if (null == GetUsersInfo(path))
                    {
                        // do not continue if file not set properly. return failure
                        return false;
                    }
                }

                // input is not null.  Check to see if user can be found in users database 
                for (int i = 0; i < m_users.Count; i++)
                {
                    // compare the usernames
                    bool ignoreCase = true;
                    if (string.Compare(m_users[i].m_username, username, ignoreCase) == 0)
                    {
                        success = true;
                        break;
                    }
                }
            }
            return success;
        }   // ValidateUser

        public static bool ValidatePassword(string path, string username, string password)
        {
            bool success = false;

            // check to make sure the input parameters are not null
            if (null != path && null != username && null != password)
            {
                // check to see if users list is null, if so, populate it
                if (null == m_users || m_users.Count < 1)
                {
                    GetUsersInfo(path);
                }

                // input is not null.  Check to see if user and pass are in users list 
                for (int i = 0; null != m_users && i < m_users.Count; i++)
                {
                    // compare the usernames
                    if (0 == string.Compare(m_users[i].m_username, username, true)  &&  m_users[i].m_password == password)
                    {
                        success = true;
                        break;
                    }
                }
            }
            return success;
        }   // ValidatePassword

        public static bool ReadFile(string path, ref List <NxUser> users)
        {
            // The caller's list is emptied first, so on failure it may hold only the users read
            // before the bad record.
            users.Clear();
            byte[] valBytes = new byte[48];
            NxUserFields userField = NxUserFields.UserName;
            NxUser user = null;

            if (File.Exists(path))
            {
                FileStream fs = File.Open(path, FileMode.Open, FileAccess.Read);
                // Disposing the reader also closes fs, including on the early return below.
                using (var r = new BinaryReader(fs))       // auto dispose of binary reader instance
                {
                    long pos = 0;

                    while (r.BaseStream.Position < r.BaseStream.Length)
                    {
                        // Each record is one length byte followed by that many encrypted bytes.
                        int len = r.ReadByte(); // read length of string | block size 8 (including 1 for this length value) 1,8,16,24,32,40 or 48
                        // check that length is multiple of 8 and less than 48
                        if (0 != (len % 8)  ||  48 < len)
                        {
                            return false;   // problem with decryption.  do not proceed.
                        }

                        pos = r.BaseStream.Position;
                        long stopPos = pos + len;
                        if (stopPos > r.BaseStream.Length)
                        {
                            continue;
                        }
                        int i = 0;
                        // For a length of 16, this copies 16 bytes into valBytes[0..15]. Bytes
                        // left over from a longer earlier record stay in the buffer, but only len
                        // bytes are passed on.
                        while (pos < stopPos)
                        {
                            valBytes[i++] = r.ReadByte();       // grab a byte

                            pos = r.BaseStream.Position;
                        }
                        // decrypt the string
                        string rdString = Encryption.Decrypt(valBytes, len);

                        // fill the NX User class based on field
                        switch (userField)
                        {
                            // Records come in name, password, level order, and a user is added
                            // only after its level. A trailing incomplete triple is therefore
                            // dropped.
                            case NxUserFields.UserName:
                                user = new NxUser();
                                user.m_username = rdString;
                                userField = NxUserFields.UserPwd;
                                break;
                            case NxUserFields.UserPwd:
                                user.m_password = rdString;
                                userField = NxUserFields.UserLvl;
                                break;
                            case NxUserFields.UserLvl:
                                user.m_level = rdString;
                                userField = NxUserFields.UserName;
                                users.Add(user);
                                break;
                            default:
                                break;
                        }
                    } 

                }   // using will automatically close file

            }

            // This also returns true when the file does not exist, leaving users empty.
            return true;
        }


        public static bool ValidateSecurityFile(string path)
        {
            bool success = true;
            // A local list is used so that validation never replaces the shared m_users cache.
            List<NxUser> users = new List<NxUser>();

            // check that input isn't empty
            if (0 != path.Length)
            {
                // catch exceptions making sure security file is valid
                try
                {
                    if (false == ReadFile(path, ref users))
                    {
                        return false;
                    }

                    // The loop stops at the first user whose name or password length falls outside
                    // the NxUser limits.
                    for (int i = 0; i < users.Count && success; i++)
                    {
                        // check the access level is valid
                        StringToAccessLevel(users[i].m_level);

                        // check username length
                        success = (users[i].m_username.Length >= NxUser.m_username_length_min  &&  users[i].m_username.Length <= NxUser.m_username_length_max);
                        // check password length
                        if (success)
                        {
                            success = (users[i].m_password.Length >= NxUser.m_password_length_min && users[i].m_password.Length <= NxUser.m_password_length_max);
                        }
                    }
                }
                catch (Exception)
                {
                    // Any exception while reading or checking, such as a null field, marks the
                    // file as invalid.
                    success = false;
                }
            }

            return success;
        }   // ValidateSecurityFile

    }
}
