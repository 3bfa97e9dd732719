// Stands in for Unity IAP's receipt validation (UnityEngine.Purchasing.Security): decodes nothing and refuses every receipt.
using System;

namespace UnityEngine.Purchasing.Security
{
    public static class Obfuscator
    {
        /// <summary>Hands the bytes back as given: nothing here decodes the tangles' data.</summary>
        public static byte[] DeObfuscate(byte[] data, int[] order, int key) => data;
    }

    public interface IPurchaseReceipt
    {
    }

    public class IAPSecurityException : Exception
    {
        public IAPSecurityException(string message) : base(message)
        {
        }
    }

    public class CrossPlatformValidator
    {
        public CrossPlatformValidator(byte[] googlePublicKey, byte[] appleRootCert, string appBundleId)
        {
        }

        /// <summary>Refuses every receipt, as the real validator does with one it cannot verify.</summary>
        public IPurchaseReceipt[] Validate(string unityIAPReceipt) => throw new IAPSecurityException("Receipt not valid: this build accepts no receipt.");
    }
}
