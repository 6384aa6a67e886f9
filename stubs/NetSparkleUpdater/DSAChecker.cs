// Stand-in for NetSparkleUpdater's DSA signature checker, on .NET's own DSA. The public key is the
// base64 of a SubjectPublicKeyInfo; a signature is the base64 of the DSA signature (SHA-256) of
// the whole file.
using System.Security.Cryptography;
using NetSparkleUpdater.Enums;
using NetSparkleUpdater.Interfaces;

namespace NetSparkleUpdater.SignatureVerifiers
{
    public class DSAChecker : ISignatureVerifier
    {
        private readonly SecurityMode _securityMode;
        private readonly DSA? _publicKey;

        /// <summary>The key is read from publicKeyFile when that is given.</summary>
        public DSAChecker(SecurityMode securityMode, string publicKey, string? publicKeyFile)
        {
            _securityMode = securityMode;
            string? key = publicKeyFile != null ? File.ReadAllText(publicKeyFile) : publicKey;
            if (!string.IsNullOrWhiteSpace(key))
            {
                _publicKey = DSA.Create();
                _publicKey.ImportSubjectPublicKeyInfo(Convert.FromBase64String(key.Trim()), out _);
            }
        }

        public bool VerifySignatureOfFile(string signature, string filePath)
        {
            if (_securityMode == SecurityMode.Unsafe)
            {
                return true;
            }
            if (_publicKey == null || string.IsNullOrWhiteSpace(signature))
            {
                return false;
            }
            using FileStream file = File.OpenRead(filePath);
            return _publicKey.VerifyData(file, Convert.FromBase64String(signature), HashAlgorithmName.SHA256);
        }
    }
}
