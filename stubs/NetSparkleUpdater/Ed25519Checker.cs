// Stand-in for NetSparkleUpdater.SignatureVerifiers.Ed25519Checker (package NetSparkleUpdater, not
// served): checks base64 Ed25519 signatures with a base64 public key (BouncyCastle does the maths).

using System;
using System.IO;
using NetSparkleUpdater.Enums;
using NetSparkleUpdater.Interfaces;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Crypto.Signers;

namespace NetSparkleUpdater.SignatureVerifiers;

public class Ed25519Checker : ISignatureVerifier
{
    private readonly Ed25519PublicKeyParameters? _publicKey;
    private readonly long _maxFileSizeToRead;

    /// <param name="mode">Which downloads need a valid signature.</param>
    /// <param name="publicKey">Base64 Ed25519 public key.</param>
    /// <param name="publicKeyFile">File (beside the program) holding the base64 key.</param>
    /// <param name="readFileBeforePublicKey">Take the key from the file first when it exists.</param>
    /// <param name="maxFileSizeToRead">Largest file whose signature is checked.</param>
    public Ed25519Checker(SecurityMode mode, string? publicKey = null, string? publicKeyFile = "NetSparkle_Ed25519.pub",
                          bool readFileBeforePublicKey = false, long maxFileSizeToRead = 1024 * 1024 * 1024)
    {
        SecurityMode = mode;
        _maxFileSizeToRead = maxFileSizeToRead;

        string? fileKey = null;
        if (!string.IsNullOrWhiteSpace(publicKeyFile))
        {
            var path = Path.IsPathRooted(publicKeyFile) ? publicKeyFile : Path.Combine(AppContext.BaseDirectory, publicKeyFile);
            if (File.Exists(path))
                fileKey = File.ReadAllText(path).Trim();
        }

        var key = readFileBeforePublicKey ? fileKey ?? publicKey : (string.IsNullOrWhiteSpace(publicKey) ? fileKey : publicKey);
        try
        {
            if (!string.IsNullOrWhiteSpace(key))
                _publicKey = new Ed25519PublicKeyParameters(Convert.FromBase64String(key.Trim()), 0);
        }
        catch (Exception)
        {
            _publicKey = null;
        }
    }

    public SecurityMode SecurityMode { get; set; }

    public bool HasValidKeyInformation() => _publicKey != null;

    public ValidationResult VerifySignature(string? signature, byte[] dataToVerify)
    {
        if (string.IsNullOrWhiteSpace(signature) || _publicKey == null)
            return SecurityMode is SecurityMode.Unsafe or SecurityMode.UseIfPossible ? ValidationResult.Unchecked : ValidationResult.Invalid;

        byte[] signatureBytes;
        try
        {
            signatureBytes = Convert.FromBase64String(signature.Trim());
        }
        catch (FormatException)
        {
            return ValidationResult.Invalid;
        }

        var verifier = new Ed25519Signer();
        verifier.Init(false, _publicKey);
        verifier.BlockUpdate(dataToVerify, 0, dataToVerify.Length);
        return verifier.VerifySignature(signatureBytes) ? ValidationResult.Valid : ValidationResult.Invalid;
    }

    public ValidationResult VerifySignatureOfFile(string? signature, string binaryPath)
    {
        var info = new FileInfo(binaryPath);
        if (!info.Exists || info.Length > _maxFileSizeToRead)
            return ValidationResult.Invalid;
        return VerifySignature(signature, File.ReadAllBytes(binaryPath));
    }
}
