/*
 * Builds security files in temporary files, each field stored as a length byte followed by that
 * field's Encryption.Encrypt output, three fields per user: name, password and level digit. The
 * tests read them back through SecurityUtils to check user lookup, password and level checks, and
 * the field limits ValidateSecurityFile enforces, then check that Encryption round-trips text and
 * rejects altered bytes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using Xunit;

namespace NX_Security_Utility.Tests
{
    public class SecurityFileTests
    {
        // Per field one length byte, then that many bytes of Encryption.Encrypt output.
        private static string WriteFile(params string[] fields)
        {
            MemoryStream data = new MemoryStream();
            foreach (string field in fields)
            {
                byte[] bytes = Encryption.Encrypt(field);
                // The cast keeps only the low 8 bits, so each encrypted field must stay under 256
                // bytes for its prefix to be right.
                data.WriteByte((byte)bytes.Length);
                data.Write(bytes, 0, bytes.Length);
            }
            return WriteBytes(data.ToArray());
        }

        private static string WriteBytes(byte[] bytes)
        {
            string path = Path.GetTempFileName();
            File.WriteAllBytes(path, bytes);
            return path;
        }

        // Each test loads its own file first, as the programs that share SecurityUtils do.
        private static string LoadUsers()
        {
            // Six fields form two users: alice with level 6 and bob with level 2.
            string path = WriteFile("alice", "Secret1", "6", "bob", "pw2", "2");
            Assert.NotNull(SecurityUtils.GetUsersInfo(path));
            return path;
        }

        [Fact]
        public void GetUsersInfoReturnsUsersInOrder()
        {
            List<NxUser> users = SecurityUtils.GetUsersInfo(LoadUsers());

            Assert.Equal(2, users.Count);
            Assert.Equal(new[] { "alice", "Secret1", "6" }, new[] { users[0].m_username, users[0].m_password, users[0].m_level });
            Assert.Equal(new[] { "bob", "pw2", "2" }, new[] { users[1].m_username, users[1].m_password, users[1].m_level });
        }

        [Fact]
        public void ValidateUserIgnoresCase()
        {
            string path = LoadUsers();

            // Names match regardless of case; a null name or null path yields false instead of
            // throwing.
            Assert.True(SecurityUtils.ValidateUser(path, "ALICE"));
            Assert.False(SecurityUtils.ValidateUser(path, "carol"));
            Assert.False(SecurityUtils.ValidateUser(path, null));
            Assert.False(SecurityUtils.ValidateUser(null, "alice"));
        }

        [Fact]
        public void ValidatePasswordMatchesExactly()
        {
            string path = LoadUsers();

            Assert.True(SecurityUtils.ValidatePassword(path, "Alice", "Secret1"));
            // A password counts only for its own user and with exact case.
            Assert.False(SecurityUtils.ValidatePassword(path, "alice", "pw2"));
            Assert.False(SecurityUtils.ValidatePassword(path, "alice", "secret1"));
        }

        [Fact]
        public void GetUserLevelReadsTheLevelDigit()
        {
            string path = LoadUsers();

            // Level 6 maps to Admin and 2 to Open; an unknown user or missing file gives None.
            Assert.Equal(SecurityUtils.AccessLevel.Admin, SecurityUtils.GetUserLevel(path, "alice"));
            Assert.Equal(SecurityUtils.AccessLevel.Open, SecurityUtils.GetUserLevel(path, "BOB"));
            Assert.Equal(SecurityUtils.AccessLevel.None, SecurityUtils.GetUserLevel(path, "carol"));
            Assert.Equal(SecurityUtils.AccessLevel.None, SecurityUtils.GetUserLevel(path + ".missing", "alice"));
        }

        [Fact]
        public void ValidateSecurityFileChecksLengthsAndEncryption()
        {
            // Builds one field by hand, length byte 8 then the encrypted name; inverting its last
            // byte keeps the layout but breaks the ciphertext, so only the decryption check can
            // reject it.
            byte[] tampered = new byte[9];
            tampered[0] = 8;
            Encryption.Encrypt("alice").CopyTo(tampered, 1);
            tampered[8] ^= 0xFF;
            // One field of five bytes that are not Encrypt output; it fails both the raw read and
            // the validation.
            string badLength = WriteBytes(new byte[] { 5, 1, 2, 3, 4, 5 });
            List<NxUser> users = new List<NxUser>();

            // A 20-character name and 16-character password pass; one more character in either
            // fails.
            Assert.True(SecurityUtils.ValidateSecurityFile(WriteFile(new string('n', 20), new string('p', 16), "3")));
            Assert.False(SecurityUtils.ValidateSecurityFile(WriteFile(new string('n', 21), "pw", "3")));
            Assert.False(SecurityUtils.ValidateSecurityFile(WriteFile("name", new string('p', 17), "3")));
            Assert.False(SecurityUtils.ReadFile(badLength, ref users));
            Assert.False(SecurityUtils.ValidateSecurityFile(badLength));
            Assert.False(SecurityUtils.ValidateSecurityFile(WriteBytes(tampered)));
        }

        [Fact]
        public void EncryptionRoundTripsAndRejectsTampering()
        {
            // The accented and Greek letters check that non-ASCII text survives both the string
            // and byte overloads.
            string text = "Zürich Ωμ ß";
            string encrypted = Encryption.EncryptToString(text);
            byte[] bytes = Encryption.Encrypt(text);

            Assert.Equal(text, Encryption.Decrypt(encrypted));
            Assert.Equal(text, Encryption.Decrypt(bytes, bytes.Length));

            // A flipped final byte raises CryptographicException from both overloads rather than
            // returning wrong text.
            bytes[bytes.Length - 1] ^= 0xFF;
            Assert.Throws<CryptographicException>(() => Encryption.Decrypt(bytes, bytes.Length));
            Assert.Throws<CryptographicException>(() => Encryption.Decrypt(Convert.ToBase64String(bytes)));
        }
    }
}
