/*
 * Contract for encrypting a string with a public key and decrypting it with a private key.
 */
namespace AlviVan.Services
{
    interface IEncryptionService
    {
        string Encrypt(string publicKey, string message);

        string Decrypt(string privateKey, string message);
    }
}
