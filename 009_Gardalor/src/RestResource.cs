/*
 * Base of every REST resource: each HTTP verb defaults to RestNotFoundException, so a subclass
 * overrides only the verbs it supports and the rest answer 404.
 */
using Gardalor;
using Gardalor.Config;
using Gardalor.ClientServer.Rest.Exceptions;
using Gardalor.ClientServer.Rest.Objects;

public abstract class RestResource
{
    public virtual object Get(CommonConfig config)
    {
        throw new RestNotFoundException();
    }
    public virtual RestObjectsCreated Post(CommonConfig config, string item)
    {
        throw new RestNotFoundException();
    }
    public virtual void Put(CommonConfig config, string item)
    {
        throw new RestNotFoundException();
    }
    public virtual void Delete(CommonConfig config)
    {
        throw new RestNotFoundException();
    }
}
