namespace ActivationServer.Domain.Xml.Entities
{
    /// <summary>The kind of key whose history the activation server keeps (KeyHistory.KeyType).</summary>
    public enum KeyType
    {
        UsbKey,
        SoftKey,
    }
}
