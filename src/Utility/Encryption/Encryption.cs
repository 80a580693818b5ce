using System;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;

namespace BrariVan.Utility.Encryption
{
    /// <summary>
    /// Derives the password a component (the help desk, the monitors) signs in with from its name alone, so no
    /// secret is stored for it: the same name always gives the same password, and Security recomputes it to check.
    /// </summary>
    public static class ComponentEncryption
    {
        private static readonly byte[] ComponentKey = Encoding.UTF8.GetBytes("BrariVan.Framework.Component.Password.v1");

        public static string CreateComponentPassword(string componentName)
        {
            using (HMACSHA256 hmac = new HMACSHA256(ComponentKey))
            {
                return Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(componentName.ToUpperInvariant())));
            }
        }

        /// <summary>
        /// Compares a presented component password with the derived one in constant time.
        /// </summary>
        public static bool IsComponentPassword(string componentName, string password)
        {
            if (componentName == null || password == null)
            {
                return false;
            }
            byte[] expected = Encoding.UTF8.GetBytes(CreateComponentPassword(componentName));
            byte[] presented = Encoding.UTF8.GetBytes(password);
            return CryptographicOperations.FixedTimeEquals(expected, presented);
        }
    }

    /// <summary>
    /// Salted PBKDF2 (SHA-256) password hashes in the form "pbkdf2-sha256$iterations$salt$hash" (salt and hash Base64).
    /// </summary>
    public static class PasswordEncryptor
    {
        private const string Scheme = "pbkdf2-sha256";
        private const int Iterations = 100000;
        private const int SaltSize = 16;
        private const int HashSize = 32;

        public static string Hash(string password)
        {
            byte[] salt = RandomNumberGenerator.GetBytes(SaltSize);
            byte[] hash = Rfc2898DeriveBytes.Pbkdf2(password, salt, Iterations, HashAlgorithmName.SHA256, HashSize);
            return string.Join("$", Scheme, Iterations.ToString(CultureInfo.InvariantCulture),
                Convert.ToBase64String(salt), Convert.ToBase64String(hash));
        }

        public static bool Verify(string password, string storedHash)
        {
            if (password == null || string.IsNullOrEmpty(storedHash))
            {
                return false;
            }
            string[] parts = storedHash.Split('$');
            int iterations;
            if (parts.Length != 4 || parts[0] != Scheme
                || !int.TryParse(parts[1], NumberStyles.None, CultureInfo.InvariantCulture, out iterations) || iterations < 1)
            {
                return false;
            }
            try
            {
                byte[] salt = Convert.FromBase64String(parts[2]);
                byte[] expected = Convert.FromBase64String(parts[3]);
                byte[] actual = Rfc2898DeriveBytes.Pbkdf2(password, salt, iterations, HashAlgorithmName.SHA256, expected.Length);
                return CryptographicOperations.FixedTimeEquals(expected, actual);
            }
            catch (FormatException)
            {
                return false;
            }
        }
    }
}
