/*
 * Stand-in for advapi32.dll, the Windows CryptoAPI, off Windows: only the nine functions that
 * SSDTS's ApiInvoker declares, doing the real work through OpenSSL's libcrypto.
 * A hash object is MD5 over the data given to CryptHashData; CryptDeriveKey with CALG_RC2 makes
 * an RC2 key of the hash's 16-byte digest (128-bit key, 128 effective bits); CryptEncrypt and
 * CryptDecrypt work in place, in CBC mode with a zero IV and, when Final is set, PKCS#5 padding.
 * Built into libadvapi32.so, which Mono loads for DllImport("advapi32.dll").
 */
#include <stdlib.h>
#include <string.h>
#include <openssl/md5.h>
#include <openssl/rc2.h>

typedef int BOOL;
typedef unsigned int DWORD;

#define CALG_MD5 0x8003
#define CALG_RC2 0x6602

typedef struct { MD5_CTX md5; } HASH;
typedef struct { RC2_KEY rc2; } KEY;

BOOL CryptAcquireContext(void **phProv, const void *container, const void *provider, DWORD type, DWORD flags)
{
    *phProv = malloc(1);
    return *phProv != NULL;
}

BOOL CryptReleaseContext(void *hProv, DWORD flags)
{
    free(hProv);
    return 1;
}

BOOL CryptCreateHash(void *hProv, DWORD algid, void *hKey, DWORD flags, HASH **phHash)
{
    if (algid != CALG_MD5 || (*phHash = malloc(sizeof(HASH))) == NULL)
        return 0;
    return MD5_Init(&(*phHash)->md5);
}

BOOL CryptHashData(HASH *hHash, const unsigned char *data, DWORD length, DWORD flags)
{
    return MD5_Update(&hHash->md5, data, length);
}

BOOL CryptDestroyHash(HASH *hHash)
{
    free(hHash);
    return 1;
}

BOOL CryptDeriveKey(void *hProv, DWORD algid, HASH *hBaseData, DWORD flags, KEY **phKey)
{
    unsigned char digest[MD5_DIGEST_LENGTH];
    MD5_CTX copy = hBaseData->md5;
    if (algid != CALG_RC2 || (*phKey = malloc(sizeof(KEY))) == NULL)
        return 0;
    MD5_Final(digest, &copy);
    RC2_set_key(&(*phKey)->rc2, MD5_DIGEST_LENGTH, digest, 128);
    return 1;
}

BOOL CryptDestroyKey(KEY *hKey)
{
    free(hKey);
    return 1;
}

BOOL CryptEncrypt(KEY *hKey, void *hHash, BOOL final, DWORD flags, unsigned char *data, DWORD *length, DWORD buffer_length)
{
    unsigned char iv[8] = { 0 };
    DWORD n = *length, pad = final ? 8 - n % 8 : 0;
    if ((!final && n % 8 != 0) || n + pad > buffer_length)
        return 0;
    memset(data + n, (int)pad, pad);
    RC2_cbc_encrypt(data, data, n + pad, &hKey->rc2, iv, RC2_ENCRYPT);
    *length = n + pad;
    return 1;
}

BOOL CryptDecrypt(KEY *hKey, void *hHash, BOOL final, DWORD flags, unsigned char *data, DWORD *length)
{
    unsigned char iv[8] = { 0 };
    DWORD n = *length, pad = 0, i;
    if (n % 8 != 0 || (final && n == 0))
        return 0;
    RC2_cbc_encrypt(data, data, n, &hKey->rc2, iv, RC2_DECRYPT);
    if (final)
    {
        pad = data[n - 1];
        if (pad < 1 || pad > 8)
            return 0;
        for (i = 1; i <= pad; i++)
            if (data[n - i] != pad)
                return 0;
    }
    *length = n - pad;
    return 1;
}
