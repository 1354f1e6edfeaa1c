/* Stand-in for the native library ATWS that cEncryption imports, over OpenSSL's libcrypto:
   symmetric encryption (PBKDF2 key from password and salt, AES-256-GCM) and RSA key pairs (PEM, OAEP).
   Encrypted text is base64. Built into libATWS.so beside the calling assembly.
   Every block it returns lies below 2 GiB, since the callers hold its address in an Int32. */
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include <sys/mman.h>
#include <openssl/evp.h>
#include <openssl/pem.h>
#include <openssl/rand.h>
#include <openssl/rsa.h>

#define HEADER 16
#define LOW_LIMIT 0x80000000u
#define IV_LEN 12
#define TAG_LEN 16

/* A block of n bytes mapped below 2 GiB, its mapped size kept in front of it; 0 when none is had. */
static int32_t block_new(size_t n)
{
    size_t size = n + HEADER;
    uintptr_t hint;
    for (hint = 0x10000000; hint + size <= LOW_LIMIT; hint += 0x100000) {
        char *p = mmap((void *)hint, size, PROT_READ | PROT_WRITE, MAP_PRIVATE | MAP_ANONYMOUS, -1, 0);
        if (p == MAP_FAILED)
            return 0;
        if ((uintptr_t)p + size <= LOW_LIMIT) {
            *(size_t *)p = size;
            return (int32_t)(uintptr_t)(p + HEADER);
        }
        munmap(p, size);
    }
    return 0;
}

static int32_t block_free(int32_t block)
{
    char *p = (char *)(uintptr_t)block - HEADER;
    return block ? munmap(p, *(size_t *)p) == 0 : 0;
}

int32_t FreeMemoryBYTEP(int32_t block)
{
    return block_free(block);
}

int32_t FreeMemoryWCHARP(int32_t block)
{
    return block_free(block);
}

static int give_bytes(const unsigned char *data, size_t n, int32_t *result, int32_t *len)
{
    *result = block_new(n);
    if (*result) {
        memcpy((void *)(uintptr_t)*result, data, n);
        *len = n;
    }
    return *result != 0;
}

/* ASCII text handed out as UTF-16, its length in chars */
static int give_text(const char *text, size_t n, int32_t *result, int32_t *len)
{
    size_t i;
    uint16_t *w;
    *result = block_new(2 * n);
    w = (uint16_t *)(uintptr_t)*result;
    for (i = 0; w && i < n; i++)
        w[i] = (unsigned char)text[i];
    if (w)
        *len = n;
    return w != NULL;
}

static int give_base64(const unsigned char *data, size_t n, int32_t *result, int32_t *len)
{
    char *text = malloc(4 * ((n + 2) / 3) + 1);
    int ok = give_text(text, EVP_EncodeBlock((unsigned char *)text, data, n), result, len);
    free(text);
    return ok;
}

static int give_bio(BIO *bio, int32_t *result, int32_t *len)
{
    char *text;
    long n = BIO_get_mem_data(bio, &text);
    return give_text(text, n, result, len);
}

static size_t wide_len(const uint16_t *w)
{
    size_t n = 0;
    while (w[n])
        n++;
    return n;
}

/* ASCII text (base64, PEM) given as UTF-16, NUL-ended; freed by the caller */
static char *narrow(const uint16_t *w)
{
    size_t i, len = wide_len(w);
    char *text = malloc(len + 1);
    for (i = 0; i <= len; i++)
        text[i] = w[i] < 128 ? w[i] : '?';
    return text;
}

/* Bytes of base64 text given as UTF-16; NULL when it is no base64 */
static unsigned char *unbase64(const uint16_t *w, int *n)
{
    size_t i, len = wide_len(w);
    unsigned char *text = (unsigned char *)narrow(w), *data = malloc(len / 4 * 3 + 1);
    *n = len % 4 ? -1 : EVP_DecodeBlock(data, text, len);
    for (i = len; *n > 0 && i > 0 && text[i - 1] == '='; i--)
        (*n)--;
    free(text);
    if (*n < 0) {
        free(data);
        return NULL;
    }
    return data;
}

static int derive(const uint16_t *password, const uint16_t *salt, unsigned char *key)
{
    return PKCS5_PBKDF2_HMAC((const char *)password, 2 * wide_len(password), (const unsigned char *)salt,
                             2 * wide_len(salt), 10000, EVP_sha256(), 32, key);
}

int LORREVEXCryptSymetric(const unsigned char *data, int32_t n, const uint16_t *password, const uint16_t *salt,
                          int32_t *result, int32_t *len)
{
    unsigned char key[32], *buf = malloc(IV_LEN + n + TAG_LEN);
    EVP_CIPHER_CTX *ctx = EVP_CIPHER_CTX_new();
    int out, ok;
    *result = *len = 0;
    ok = derive(password, salt, key) && RAND_bytes(buf, IV_LEN)
        && EVP_EncryptInit_ex(ctx, EVP_aes_256_gcm(), NULL, key, buf)
        && EVP_EncryptUpdate(ctx, buf + IV_LEN, &out, data, n)
        && EVP_EncryptFinal_ex(ctx, buf + IV_LEN + out, &out)
        && EVP_CIPHER_CTX_ctrl(ctx, EVP_CTRL_GCM_GET_TAG, TAG_LEN, buf + IV_LEN + n)
        && give_base64(buf, IV_LEN + n + TAG_LEN, result, len);
    EVP_CIPHER_CTX_free(ctx);
    free(buf);
    return ok;
}

int LORREVEXDecryptSymetric(const uint16_t *text, const uint16_t *password, const uint16_t *salt,
                            int32_t *result, int32_t *len)
{
    unsigned char key[32];
    int n, out, ok;
    unsigned char *buf = unbase64(text, &n), *plain = malloc(n > 0 ? n : 1);
    EVP_CIPHER_CTX *ctx = EVP_CIPHER_CTX_new();
    *result = *len = 0;
    ok = buf && n >= IV_LEN + TAG_LEN && derive(password, salt, key)
        && EVP_DecryptInit_ex(ctx, EVP_aes_256_gcm(), NULL, key, buf)
        && EVP_DecryptUpdate(ctx, plain, &out, buf + IV_LEN, n - IV_LEN - TAG_LEN)
        && EVP_CIPHER_CTX_ctrl(ctx, EVP_CTRL_GCM_SET_TAG, TAG_LEN, buf + n - TAG_LEN)
        && EVP_DecryptFinal_ex(ctx, plain + out, &out) > 0
        && give_bytes(plain, n - IV_LEN - TAG_LEN, result, len);
    EVP_CIPHER_CTX_free(ctx);
    free(buf);
    free(plain);
    return ok;
}

int LORREVEXGenerateKeyAsymetric(int32_t bits, int32_t *public_key, int32_t *public_len,
                                 int32_t *private_key, int32_t *private_len)
{
    EVP_PKEY *key = EVP_RSA_gen(bits);
    BIO *pub = BIO_new(BIO_s_mem()), *priv = BIO_new(BIO_s_mem());
    int ok;
    *public_key = *public_len = *private_key = *private_len = 0;
    ok = key && PEM_write_bio_PUBKEY(pub, key) && PEM_write_bio_PrivateKey(priv, key, NULL, NULL, 0, NULL, NULL)
        && give_bio(pub, public_key, public_len) && give_bio(priv, private_key, private_len);
    BIO_free(pub);
    BIO_free(priv);
    EVP_PKEY_free(key);
    return ok;
}

/* RSA-OAEP over n bytes with a PEM key given as UTF-16: encrypts with a public key, else decrypts with a private one */
static unsigned char *rsa(const uint16_t *pem, int encrypt, const unsigned char *in, size_t n, size_t *out_n)
{
    char *text = narrow(pem);
    BIO *bio;
    EVP_PKEY *key;
    EVP_PKEY_CTX *ctx;
    unsigned char *out = NULL;
    int ok;
    bio = BIO_new_mem_buf(text, -1);
    key = encrypt ? PEM_read_bio_PUBKEY(bio, NULL, NULL, NULL) : PEM_read_bio_PrivateKey(bio, NULL, NULL, NULL);
    ctx = key ? EVP_PKEY_CTX_new(key, NULL) : NULL;
    ok = ctx && (encrypt ? EVP_PKEY_encrypt_init(ctx) : EVP_PKEY_decrypt_init(ctx)) > 0
        && EVP_PKEY_CTX_set_rsa_padding(ctx, RSA_PKCS1_OAEP_PADDING) > 0
        && (encrypt ? EVP_PKEY_encrypt(ctx, NULL, out_n, in, n) : EVP_PKEY_decrypt(ctx, NULL, out_n, in, n)) > 0
        && (out = malloc(*out_n)) != NULL
        && (encrypt ? EVP_PKEY_encrypt(ctx, out, out_n, in, n) : EVP_PKEY_decrypt(ctx, out, out_n, in, n)) > 0;
    if (!ok) {
        free(out);
        out = NULL;
    }
    EVP_PKEY_CTX_free(ctx);
    EVP_PKEY_free(key);
    BIO_free(bio);
    free(text);
    return out;
}

int LORREVEXCryptAsymetric(const unsigned char *data, int32_t n, const uint16_t *public_key, int32_t *result, int32_t *len)
{
    size_t out_n;
    unsigned char *out = rsa(public_key, 1, data, n, &out_n);
    int ok;
    *result = *len = 0;
    ok = out && give_base64(out, out_n, result, len);
    free(out);
    return ok;
}

int LORREVEXDecryptAsymetric(const uint16_t *text, const uint16_t *private_key, int32_t *result, int32_t *len)
{
    size_t out_n;
    int n, ok;
    unsigned char *buf = unbase64(text, &n), *out = buf ? rsa(private_key, 0, buf, n, &out_n) : NULL;
    *result = *len = 0;
    ok = out && give_bytes(out, out_n, result, len);
    free(buf);
    free(out);
    return ok;
}
