/*
 * Wraps a native library's symmetric (password plus salt) and asymmetric (public/private key) text
 * encryption behind methods that return true or false and report failure through an error-message
 * string instead of throwing. Each method calls one native entry point, which hands back a result
 * buffer as an Int32 address plus a length. The wrapper copies that buffer into a managed string
 * through cConversions and then returns it to the native side with the matching free function.
 * Encryption output and generated keys are read as wide-character strings and freed with
 * FreeMemoryWCHARP, while decryption output is read as bytes and freed with FreeMemoryBYTEP, so
 * each reader and free function must stay paired.
 */
using System;
using System.Runtime.InteropServices;

namespace FendaRex
{
    public static class cEncryption
    {
        #region 

        /// <summary>
        /// These release buffers that the native library allocated; the byte variant pairs with
        /// decryption results and the wide-character variant with encryption results and keys.
        /// </summary>
        [DllImport("ATWS", CallingConvention = CallingConvention.Cdecl)]
        private static extern Int32 FreeMemoryBYTEP(Int32 Buffer);
        [DllImport("ATWS", CallingConvention = CallingConvention.Cdecl)]
        private static extern Int32 FreeMemoryWCHARP(Int32 Buffer);
        /// <summary>
        /// The native calls return false on failure; on success Result holds the address of a
        /// library-owned buffer of ResultLen units that the caller must copy and then free.
        /// </summary>
        [DllImport("ATWS", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        private static extern bool LORREVEXCryptSymetric(IntPtr Data, Int32 DataLen, string Password, string Salt, out Int32 Result, out Int32 ResultLen);
        [DllImport("ATWS", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        private static extern bool LORREVEXDecryptSymetric(string Data, string Password, string Salt, out Int32 Result, out Int32 ResultLen);
        /// <summary>
        /// Key generation hands back the public key first and the private key second, each as its
        /// own buffer and length.
        /// </summary>
        [DllImport("ATWS", CallingConvention = CallingConvention.Cdecl)]
        private static extern bool LORREVEXGenerateKeyAsymetric(Int32 Bits, out Int32 PublicKey, out Int32 PublicKeyLen, out Int32 PrivateKey, out Int32 PrivateKeyLen);
        [DllImport("ATWS", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        private static extern bool LORREVEXCryptAsymetric(IntPtr Data, Int32 DataLen, string PublicKey, out Int32 Result, out Int32 ResultLen);
        [DllImport("ATWS", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        private static extern bool LORREVEXDecryptAsymetric(string Data, string PrivateKey, out Int32 Result, out Int32 ResultLen);

        #region 

        /// <summary>
        /// Symmetric decryption with a password and salt. Returns true with the plain text, or
        /// false with sDecrytedText left empty and sErrorMessage set, for example to "Decryption
        /// failed" when the native call reports failure.
        /// </summary>
        public static bool Decrypt_LORREVEX(string sText, string sPassword, string sSalt, out string sDecrytedText, out string sErrorMessage)
        {
            sDecrytedText = "";
            sErrorMessage = "";
            try
            {
                Int32 iResultPointer;
                Int32 iResultLen;
                bool bResult;

                bResult = LORREVEXDecryptSymetric(sText, sPassword, sSalt, out iResultPointer, out iResultLen);
                if (!bResult)
                    throw new Exception("Decryption failed");
                // The native result is copied before it is freed; after FreeMemoryBYTEP the
                // pointer must not be read again.
                sDecrytedText = cConversions.sysPointerToString(new IntPtr(iResultPointer), iResultLen);
                FreeMemoryBYTEP(iResultPointer);

                return true;
            }
            catch (Exception ex)
            {
                sErrorMessage = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Same flow as Decrypt_LORREVEX, but the native side decrypts with the given private key
        /// instead of a password and salt.
        /// </summary>
        public static bool Decrypt_UserKey(string sText, string sPrivateKey, out string sDecrytedText, out string sErrorMessage)
        {
            sDecrytedText = "";
            sErrorMessage = "";
            try
            {
                Int32 iResultPointer;
                Int32 iResultLen;
                bool bResult;

                bResult = LORREVEXDecryptAsymetric(sText, sPrivateKey, out iResultPointer, out iResultLen);
                if (!bResult)
                    throw new Exception("Decryption failed");
                sDecrytedText = cConversions.sysPointerToString(new IntPtr(iResultPointer), iResultLen);
                FreeMemoryBYTEP(iResultPointer);

                return true;
            }
            catch (Exception ex)
            {
                sErrorMessage = ex.Message;
                return false;
            }
        }

        #endregion

        #region 

        /// <summary>
        /// Symmetric counterpart of Decrypt_LORREVEX; the cipher text it produces is what that
        /// method expects back as sText.
        /// </summary>
        public static bool Encrypt_LORREVEX(string sText, string sPassword, string sSalt, out string sEncrytedText, out string sErrorMessage)
        {
            sEncrytedText = "";
            sErrorMessage = "";
            try
            {
                Int32 iResultPointer;
                Int32 iResultLen;
                IntPtr iPointerOnText;
                bool bResult;

                // The text is marshalled into an unmanaged buffer for the native call, and its
                // length is passed as sText.Length, the character count.
                iPointerOnText = cConversions.sysStringToPointer(sText);
                bResult = LORREVEXCryptSymetric(iPointerOnText, sText.Length, sPassword, sSalt, out iResultPointer, out iResultLen);
                // The input buffer is released on the process heap right after the call and before
                // the result is checked, so it is freed on both the success and the failure path.
                cConversions.HeapFree(cConversions.GetProcessHeap(), 0, iPointerOnText);
                if (!bResult)
                    throw new Exception("Encryption failed");
                // Encrypted output comes back as wide characters, so it is read with the WCHAR
                // converter and released with FreeMemoryWCHARP.
                sEncrytedText = cConversions.sysPointerToStringFromWCHAR(new IntPtr(iResultPointer), iResultLen);
                FreeMemoryWCHARP(iResultPointer);

                return true;
            }
            catch (Exception ex)
            {
                sErrorMessage = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Asymmetric counterpart of Encrypt_LORREVEX: it encrypts with a public key so that
        /// Decrypt_UserKey with the matching private key can recover the text.
        /// </summary>
        public static bool Encrypt_UserKey(string sText, string sPublicKey, out string sEncrytedText, out string sErrorMessage)
        {
            sEncrytedText = "";
            sErrorMessage = "";
            try
            {
                Int32 iResultPointer;
                Int32 iResultLen;
                IntPtr iPointerOnText;
                bool bResult;

                iPointerOnText = cConversions.sysStringToPointer(sText);
                bResult = LORREVEXCryptAsymetric(iPointerOnText, sText.Length, sPublicKey, out iResultPointer, out iResultLen);
                cConversions.HeapFree(cConversions.GetProcessHeap(), 0, iPointerOnText);
                if (!bResult)
                    throw new Exception("Encryption failed");
                sEncrytedText = cConversions.sysPointerToStringFromWCHAR(new IntPtr(iResultPointer), iResultLen);
                FreeMemoryWCHARP(iResultPointer);

                return true;
            }
            catch (Exception ex)
            {
                sErrorMessage = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Creates a new 2048-bit key pair for Encrypt_UserKey and Decrypt_UserKey and returns both
        /// keys as strings, or false with sErrorMessage set.
        /// </summary>
        public static bool Encrypt_GenerateUserKeyPair(out string sPrivateKey, out string sPublicKey, out string sErrorMessage)
        {
            sPrivateKey = "";
            sPublicKey = "";
            sErrorMessage = "";
            try
            {
                Int32 iPubKeyPointer;
                Int32 iPubKeyLen;
                Int32 iPrivKeyPointer;
                Int32 iPrivKeyLen;

                // The native call fills the public key outputs before the private key outputs, the
                // reverse of this method's own out parameters, so each pointer must stay matched
                // to the right string.
                if (!LORREVEXGenerateKeyAsymetric(2048, out iPubKeyPointer, out iPubKeyLen, out iPrivKeyPointer, out iPrivKeyLen))
                    throw new Exception("Key pair generation failed");
                sPrivateKey = cConversions.sysPointerToStringFromWCHAR(new IntPtr(iPrivKeyPointer), iPrivKeyLen);
                sPublicKey = cConversions.sysPointerToStringFromWCHAR(new IntPtr(iPubKeyPointer), iPubKeyLen);
                // Both keys are copied before either buffer is freed.
                FreeMemoryWCHARP(iPrivKeyPointer);
                FreeMemoryWCHARP(iPubKeyPointer);

                return true;
            }
            catch (Exception ex)
            {
                sErrorMessage = ex.Message;
                return false;
            }
        }
        #endregion

        #endregion

    }
}
