/// <summary>
/// Encryption modes with fixed values: PayloadEncryption is 0 and DatagramEncryption is 10, so
/// conversions must use these numbers.
/// </summary>
public enum EncryptionMode
{
    PayloadEncryption = 0,

    /// <summary>Datagram Encryption based on Aes128gcm after setting a valid shared secret. Message is encrypted including headers. First byte (encryption mode) of all messages is not encrypted.</summary>
    DatagramEncryption = 10,
}
