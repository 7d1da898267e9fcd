/*
 * Declares the advapi32.dll CryptoAPI functions, and the few constants passed to them, for
 * symmetric work on a byte buffer. CryptoAPI needs these calls in order: get a context with
 * CryptAcquireContext, create an MD5 hash with CryptCreateHash, fill it with CryptHashData, and
 * make an RC2 key from it with CryptDeriveKey. Then run CryptEncrypt or CryptDecrypt, and finish
 * with CryptDestroyKey, CryptDestroyHash and CryptReleaseContext.
 */
using System;
using System.Runtime.InteropServices;
namespace SSDTS
{
    /// <summary>
    /// Windows CryptoAPI (advapi32.dll) 声明
    /// </summary>
    public static class ApiInvoker
    {
        public enum CryptProvRc : uint
        {
            PROV_RSA_FULL = 1
        }

        public enum CryptAcquireContextAccessFlags : uint
        {
            /// <summary>
            /// A context with no key container, so pszContainer can be IntPtr.Zero; this is enough
            /// for hashing and session keys.
            /// </summary>
            CRYPT_VERIFYCONTEXT = 0xF0000000
        }

        public enum ALG_ID : uint
        {
            CALG_MD5 = 0x00008003,
            CALG_RC2 = 0x00006602
        }

        [DllImport("advapi32.dll", SetLastError = true)]
        public static extern bool CryptAcquireContext(out IntPtr phProv, IntPtr pszContainer, IntPtr pszProvider, uint dwProvType, uint dwFlags);

        [DllImport("advapi32.dll", SetLastError = true)]
        public static extern bool CryptCreateHash(IntPtr hProv, ALG_ID Algid, IntPtr hKey, uint dwFlags, out IntPtr phHash);

        [DllImport("advapi32.dll", SetLastError = true)]
        public static extern bool CryptHashData(IntPtr hHash, Byte[] pbData, uint dwDataLen, uint dwFlags);

        [DllImport("advapi32.dll", SetLastError = true)]
        public static extern bool CryptDeriveKey(IntPtr hProv, ALG_ID Algid, IntPtr hBaseData, uint dwFlags, ref IntPtr phKey);

        /// <summary>
        /// Works in place: pdwDataLen goes in as the ciphertext length and comes back as the
        /// plaintext length, which is shorter when Final is nonzero and the padding is removed.
        /// </summary>
        [DllImport("advapi32.dll", SetLastError = true)]
        public unsafe static extern bool CryptDecrypt(IntPtr hKey, IntPtr hHash, int Final, uint dwFlags, Byte* pbData, ref uint pdwDataLen);

        [DllImport("advapi32.dll", SetLastError = true)]
        public unsafe static extern bool CryptEncrypt(IntPtr hKey, IntPtr hHash, int Final, uint dwFlags, Byte* pbData, ref uint pdwDataLen, uint dwBufLen);

        [DllImport("advapi32.dll", SetLastError = true)]
        public static extern bool CryptDestroyHash(IntPtr hHash);

        [DllImport("advapi32.dll", SetLastError = true)]
        public static extern bool CryptDestroyKey(IntPtr hKey);

        [DllImport("advapi32.dll", SetLastError = true)]
        public static extern bool CryptReleaseContext(IntPtr hProv, uint dwFlags);
    }
}
