/*
 * Creates salts and password hashes for UserHelper.Validate to compare. A salt is 16 random bytes
 * in Base64, 24 characters. A hash is SHA-256 over the UTF-8 bytes of the salt text followed by
 * the password, also in Base64, 44 characters.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace EasyTrackerDomainModel.Utility
{
    public static class PasswordHasher
    {
        public static string NewSalt()
        {
            byte[] salt = new byte[16];
            using (RandomNumberGenerator random = RandomNumberGenerator.Create())
            {
                random.GetBytes(salt);
            }
            return Convert.ToBase64String(salt);
        }

        public static string Hash(string password, string salt)
        {
            using (SHA256 sha = SHA256.Create())
            {
                // Every stored hash depends on the salt coming before the password and on UTF-8
                // encoding. Changing either makes all existing passwords fail.
                return Convert.ToBase64String(sha.ComputeHash(Encoding.UTF8.GetBytes(salt + password)));
            }
        }
    }
}
