/*
 * Round-trips text through the two schemes of cEncryption: one keyed by a password and salt, and
 * one using a generated public/private key pair. Each failing case is checked as a false return
 * value, not as an exception.
 */
using System;
using Xunit;
using FendaRex;

namespace Tests
{
    public class cEncryptionTests
    {
        [Fact]
        public void SymmetricRoundTrip()
        {
            string sEncrypted, sDecrypted, sErrorMessage;

            // The é and € check that characters outside ASCII come back unchanged.
            Assert.True(cEncryption.Encrypt_LORREVEX("secret café €", "password", "salt", out sEncrypted, out sErrorMessage));
            Assert.DoesNotContain("secret", sEncrypted);
            Assert.True(cEncryption.Decrypt_LORREVEX(sEncrypted, "password", "salt", out sDecrypted, out sErrorMessage));
            Assert.Equal("secret café €", sDecrypted);
            // The salt is kept the same, so only the password differs; the call must fail and fill
            // sErrorMessage.
            Assert.False(cEncryption.Decrypt_LORREVEX(sEncrypted, "wrong", "salt", out sDecrypted, out sErrorMessage));
            Assert.NotEqual("", sErrorMessage);
        }

        [Fact]
        public void KeyPairRoundTrip()
        {
            string sPrivateKey, sPublicKey, sOtherPrivateKey, sOtherPublicKey, sEncrypted, sDecrypted, sErrorMessage;

            Assert.True(cEncryption.Encrypt_GenerateUserKeyPair(out sPrivateKey, out sPublicKey, out sErrorMessage));
            Assert.True(cEncryption.Encrypt_GenerateUserKeyPair(out sOtherPrivateKey, out sOtherPublicKey, out sErrorMessage));
            Assert.True(cEncryption.Encrypt_UserKey("secret text", sPublicKey, out sEncrypted, out sErrorMessage));
            Assert.True(cEncryption.Decrypt_UserKey(sEncrypted, sPrivateKey, out sDecrypted, out sErrorMessage));
            Assert.Equal("secret text", sDecrypted);
            Assert.False(cEncryption.Decrypt_UserKey(sEncrypted, sOtherPrivateKey, out sDecrypted, out sErrorMessage));
        }
    }
}
