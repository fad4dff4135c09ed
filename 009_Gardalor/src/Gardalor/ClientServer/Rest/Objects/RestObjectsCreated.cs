/*
 * Result type of RestResource.Post, carrying the ids of the objects a POST created.
 */
using System;
using System.Collections.Generic;

namespace Gardalor.ClientServer.Rest.Objects
{
    [Serializable]
    public class RestObjectsCreated
    {
        public List<Guid> CreatedObjectsIds;

        public RestObjectsCreated()
        {
        }

        public RestObjectsCreated(List<Guid> createdObjectsIds)
        {
            CreatedObjectsIds = createdObjectsIds;
        }
    }
}
