using System;
using System.Collections.Generic;
using System.Linq;
using Gardalor.ClientServer.Rest.Exceptions;
using Gardalor.ClientServer.Rest.Objects;
using Gardalor.Config;
using ConfigStorage.Rest.Objects.System;
using Newtonsoft.Json;

/// <summary>
/// ViewProfile
/// </summary>
class ViewProfileResource : RestResource
{
    /// <summary>
    /// An empty id addresses all view profiles; any other id one profile.
    /// </summary>
    private readonly Guid _id;
    private readonly RestViewProfileMapper _restConvertor;

    /// <param name="id">it is id of view profile</param>
    public ViewProfileResource( Guid id, RestViewProfileMapper restConvertor )
    {
        _id = id;
        _restConvertor = restConvertor;
    }

    /// <summary>
    /// получение множества профилей просмотра или одного профиля по идентификатору
    /// </summary>
    public override object Get( CommonConfig config )
    {
        // Each profile is built from the config by id, so the mapper sees the current stored
        // state.
        if( _id == Guid.Empty )
            return config.SecMaps.Select( map => _restConvertor.ToRestViewProfile( config, map.Id ) ).ToList();

        var secMap = config.SecMaps.FirstOrDefault( map1 => map1.Id == _id );

        if( secMap == null )
            throw new RestNotFoundException();

        return _restConvertor.ToRestViewProfile( config, secMap.Id );
    }

    /// <summary>
    /// добавление новых профилей просмотра <param name="item"></param>
    /// </summary>
    /// <returns>идентификаторы добавленных профилей. Профили должны иметь поле id, отличное от существующих в конфиге </returns>
    public override RestObjectsCreated Post( CommonConfig config, string item )
    {
        // Profiles can be added only on the collection route, never on a single id.
        if( _id != Guid.Empty )
            throw new RestNotFoundException();

        var restViewProfiles = JsonConvert.DeserializeObject<List<RestViewProfile>>( item );
        if( !restViewProfiles.Any() )
            throw new RestParsingException( "no viewprofiles to add" );

        foreach( var restViewProfile in restViewProfiles )
        {
            // A missing id gets a new one, which is then returned to the caller.
            if( restViewProfile.Id == Guid.Empty )
                restViewProfile.Id = Guid.NewGuid();

            // Checked against the config as modified so far, so a duplicate later in the same body
            // fails after earlier profiles were applied.
            if( config.SecMaps.Any( x => x.Id == restViewProfile.Id ) )
                throw new RestParsingException( string.Format("value of {0} is incorrect (dublicate in config)", "Id") );

            _restConvertor.ModifyConfig( config, restViewProfile );
        }

        return new RestObjectsCreated( restViewProfiles.Select( restViewProfile => restViewProfile.Id ).ToList() );
    }

    /// <summary>
    /// обновление/модификация профилей просмотра <param name="item"></param>
    /// В конфиге должен существовать профиль с тем же ID, иначе ошибка
    /// </summary>
    /// <param name="item">http body</param>
    public override void Put( CommonConfig config, string item )
    {
        if( _id != Guid.Empty )
            throw new RestNotFoundException();

        // Profiles are updated one by one; an unknown id stops the loop, but earlier profiles stay
        // changed.
        var restViewProfiles = JsonConvert.DeserializeObject<List<RestViewProfile>>( item );
        if( !restViewProfiles.Any() )
            throw new RestParsingException("no viewprofiles to modify");

        foreach( var restViewProfile in restViewProfiles )
        {
            // A profile with an empty id matches no stored profile unless one has that id, and
            // fails.
            if( config.SecMaps.All( x => x.Id != restViewProfile.Id ) )
                throw new RestParsingException( string.Format("value of {0} ({1}) is incorrect, bacause viewprofile is not found in config", "Id", restViewProfile.Id) );

            _restConvertor.ModifyConfig( config, restViewProfile );
        }
    }

    /// <summary>
    /// удаление профиля просмотра по id
    /// </summary>
    public override void Delete( CommonConfig config )
    {
        // The route id decides the target; an empty id finds nothing and gives not found.
        var map = config.SecMaps.FirstOrDefault( x => x.Id == _id );
        if( map == null )
            throw new RestNotFoundException();

        config.RemoveMap( map );
    }
}
