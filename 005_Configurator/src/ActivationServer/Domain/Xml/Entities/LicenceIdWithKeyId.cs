/*
 * Plain pair of a key id string and a licence Guid; the empty constructor lets a serializer create
 * the object before setting properties.
 */
using System;

namespace ActivationServer.Domain.Xml.Entities
{
    public class LicenceIdWithKeyId
    {
        public LicenceIdWithKeyId()
        {
        }

        public LicenceIdWithKeyId(string keyId, Guid licId)
        {
            KeyId = keyId;
            LicId = licId;
        }

        public string KeyId { get; set; }
        public Guid LicId { get; set; }
    }
}
