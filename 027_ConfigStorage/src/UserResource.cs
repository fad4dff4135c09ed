/*
 * REST handler for users over a CommonConfig: an empty id means the collection, where Get lists
 * user descriptions and Post or Put take a JSON array, while a non-empty id selects one user. Each
 * item is checked against the config, then applied through RestUserMapper.ModifyConfig.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Gardalor.ClientServer.Rest.Exceptions;
using Gardalor.ClientServer.Rest.Objects;
using Gardalor.Config;
using ConfigStorage.Rest.Objects.System;
using Newtonsoft.Json;

/// <summary>
/// Access level/users
/// </summary>
class UserResource : RestResource
{
    private readonly Guid _id;
    private readonly RestUserMapper _restConvertor;

    public UserResource( Guid id, RestUserMapper restConvertor )
    {
        _id = id;
        _restConvertor = restConvertor;
    }

    public override object Get( CommonConfig config )
    {
        // Guid.Empty selects the whole collection, and returns descriptions rather than full
        // users.
        if( _id == Guid.Empty )
            return config.Users.Select( user => _restConvertor.ToRestUserDescription( user ) ).ToList();

        var foundUser = config.GetUserById( _id );

        if( foundUser == null )
            throw new RestNotFoundException();

        return _restConvertor.ToRestUser( foundUser );
    }

    public override RestObjectsCreated Post( CommonConfig config, string item )
    {
        if( _id != Guid.Empty )
            throw new RestNotFoundException();

        var users = JsonConvert.DeserializeObject<List<RestUser>>( item );

        // An empty array is rejected before any change is made.
        if( !users.Any() )
            throw new RestParsingException( "no users to add" );

        foreach( var user in users )
        {
            // The fresh Guid is written back onto the object, so the returned list reports it.
            if( user.Id == Guid.Empty )
                user.Id = Guid.NewGuid();

            // Checked item by item, so an error on a later item leaves earlier items already
            // applied to the config.
            if( config.GetUserById( user.Id ) != null )
                throw new RestParsingException( string.Format("value of {0} ({1}) is dublicated in config", "Id", user.Id) );

            _restConvertor.ModifyConfig( config, user );
        }

        return new RestObjectsCreated( users.Select( user => user.Id ).ToList() );
    }

    public override void Put( CommonConfig config, string item )
    {
        if( _id != Guid.Empty )
            throw new RestNotFoundException();

        var users = JsonConvert.DeserializeObject<List<RestUser>>( item );

        if( !users.Any() )
            throw new RestParsingException( "no users to modify" );

        foreach( var user in users )
        {
            if( config.GetUserById( user.Id ) == null )
                throw new RestParsingException( string.Format( "user {0:D} is not found in config", user.Id ) );

            _restConvertor.ModifyConfig( config, user );
        }
    }

    public override void Delete( CommonConfig config )
    {
        // There is no collection case here: with Guid.Empty the lookup is still made, and a null
        // result gives not found.
        var user = config.GetUserById( _id );
        if( user == null )
            throw new RestNotFoundException();

        config.RemoveUser( user );
    }
}
