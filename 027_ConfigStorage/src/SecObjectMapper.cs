/*
 * Converts the tree of security objects, each holding child objects and channels, between the
 * config and its REST form. Reading recurses down from the requested object, building nested
 * RestSecObjects and using the injected ChannelRestMapper for channel summaries. Writing first
 * creates or edits the object named by the REST id, then moves the listed channels and child
 * objects under it. Nothing already under the object is removed. Checks keep the root from being
 * edited or moved, and a subtree search stops an object from being placed under itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Gardalor.Config;
using Gardalor.ClientServer.Rest.Exceptions;
using Gardalor.ClientServer.Rest.Objects.Channels;
using Gardalor.Config.Exceptions;
using ConfigStorage.Rest.Objects.Channels;

// ReSharper disable once CheckNamespace
internal class SecObjectMapper
{
    private readonly ChannelRestMapper _channelConvertHelper;

    public SecObjectMapper(ChannelRestMapper channelConvertHelper)
    {
        _channelConvertHelper = channelConvertHelper;
    }
    
    /// <summary>
    /// Throws RestNotFoundException for an unknown id. The result holds the whole subtree, because
    /// each child is converted by a recursive call that looks it up again by id.
    /// </summary>
    public RestSecObject ToRestSecObject(CommonConfig config, Guid secObjectId)
    {
        var secObject = new RestSecObject {Id = secObjectId};

        var configSecObject = config.ChannelsConfig.GetSecObject(secObjectId);
        if (configSecObject == null)
        {
            throw new RestNotFoundException();
        }
        
        // The root reports Guid.Empty as its parent, the same value ModifyConfig reads as "root"
        // when creating an object.
        secObject.ParentId = secObjectId == config.ChannelsConfig.RootSecObject.Id 
            ? Guid.Empty 
            : config.ChannelsConfig.GetParentSecObject(secObjectId).Id;
        secObject.Name = configSecObject.Name;
        var childSecObjects = configSecObject.childObjects.Select(childSecObject => ToRestSecObject(config, childSecObject.Id)).ToList();
        secObject.ChildObjects = childSecObjects;
        var childChannels = configSecObject.channels.Select(childSecChannel => _channelConvertHelper.ToRestChannelBriefDescription(config, childSecChannel.Id)).ToList();
        secObject.ChildChannels = childChannels;

        return secObject;
    }

    /// <summary>
    /// The meaning of an empty ParentId depends on the case: for a new object it means the root,
    /// and for an existing one it means keep the current parent.
    /// </summary>
    public void ModifyConfig(CommonConfig config, RestSecObject restSecObject)
    {
        var secObject = config.ChannelsConfig.GetSecObject(restSecObject.Id);
        if (secObject == null)
        {
            //create
            var newParentSecObject = restSecObject.ParentId == Guid.Empty ? config.ChannelsConfig.RootSecObject : config.ChannelsConfig.GetSecObject(restSecObject.ParentId);
            // An unknown ParentId stops the request before anything is added.
            if (newParentSecObject == null)
            {
                throw new RestParsingException($"value of {nameof(restSecObject.ParentId)} is not found in config");
            }

            secObject = CreateNewSecObject(config, newParentSecObject, restSecObject);
        }
        else
        {
            //edit
            var newParentSecObject = restSecObject.ParentId == Guid.Empty
                ? config.ChannelsConfig.GetParentSecObject(secObject.Id)
                : config.ChannelsConfig.GetSecObject(restSecObject.ParentId);
            if (newParentSecObject == null)
            {
                throw new RestParsingException($"value of {nameof(restSecObject.ParentId)} is not found in config");
            }

            ChangeExistedSecObject(config, secObject, newParentSecObject, restSecObject);
        }

        // Runs for both created and edited objects, channels first and then child objects; both
        // steps only add or move.
        ChangeChildSecChannels(config, secObject, restSecObject);
        ChangeChildSecObjects(config, secObject, restSecObject);
    }
    
    /// <summary>
    /// Returns what GetSecObject yields for the new id after adding it, so later steps work on the
    /// object as the config holds it.
    /// </summary>
    private SecObject CreateNewSecObject(CommonConfig config, SecObject newParentSecObject, RestSecObject restSecObject)
    {
        var secObject = new SecObject { Id = restSecObject.Id, Name = restSecObject.Name };
        config.ChannelsConfig.AddSecObject(newParentSecObject, secObject);

        secObject = config.ChannelsConfig.GetSecObject(secObject.Id);
        
        return secObject;
    }
    
    /// <summary>
    /// A null or empty Name keeps the current name. A move happens only when the object is not
    /// already a direct child of newParentSecObject.
    /// </summary>
    private void ChangeExistedSecObject(CommonConfig config, SecObject secObject, SecObject newParentSecObject, RestSecObject restSecObject)
    {
        if (secObject.Id == config.ChannelsConfig.RootSecObject.Id)
        {
            throw new RestParsingException($"value of {nameof(restSecObject.Id)} is incorrect, because impossible to modify root object");
        }

        if (!string.IsNullOrEmpty(restSecObject.Name))
        {
            secObject.Name = restSecObject.Name;
        }

        if (newParentSecObject.childObjects.All(o => o.Id != secObject.Id))
        {
            // Example: moving A under its child B finds B.Id in A's subtree and throws.
            if (ContainsSecObject(secObject, newParentSecObject.Id))
            {
                throw new RestParsingException($"value of {nameof(restSecObject.ParentId)} is incorrect, because object cannot be moved under itself or its descendant");
            }

            // Detaching from the old parent before attaching keeps the object from being listed
            // under two parents.
            config.ChannelsConfig.GetParentSecObject(secObject.Id).childObjects.Remove(secObject);
            newParentSecObject.childObjects.Add(secObject);
        }
    }

    /// <summary>
    /// Depth-first search that counts the start node itself, so a self-move is also caught.
    /// </summary>
    private static bool ContainsSecObject(SecObject secObject, Guid id)
    {
        return secObject.Id == id || secObject.childObjects.Any(o => ContainsSecObject(o, id));
    }

    /// <summary>
    /// Channels already here are skipped and unknown ids are ignored. Every other listed channel is
    /// removed from its current place and re-added under this object.
    /// </summary>
    private void ChangeChildSecChannels(CommonConfig config, SecObject secObject, RestSecObject restSecObject)
    {
        restSecObject.ChildChannels?.ForEach(channel =>
        {
            if (secObject.channels.Any(c => c.Id == channel.Id))
            {
                return;
            }

            var secChannel = config.ChannelsConfig.GetChannel(channel.Id);
            if (secChannel != null)
            {
                config.ChannelsConfig.RemoveSecChannel(secChannel.Id);
                config.ChannelsConfig.AddChannel(secObject, secChannel);
            }
        });
    }
    
    /// <summary>
    /// Only restChild.Id is read; the child's own name and nested lists are not applied. The
    /// already-here check looks at direct children only. Unknown ids are skipped, while the root or
    /// a node containing secObject throws.
    /// </summary>
    private void ChangeChildSecObjects(CommonConfig config, SecObject secObject, RestSecObject restSecObject)
    {
        restSecObject.ChildObjects?.ForEach(restChild =>
        {
            if (secObject.childObjects.Any(o => o.Id == restChild.Id))
            {
                return;
            }

            var childSecObject = config.ChannelsConfig.GetSecObject(restChild.Id);
            if (childSecObject == null)
            {
                return;
            }

            if (childSecObject.Id == config.ChannelsConfig.RootSecObject.Id)
            {
                throw new RestParsingException($"value of {nameof(RestSecObject.ChildObjects)} is incorrect, because impossible to modify root object");
            }

            if (ContainsSecObject(childSecObject, secObject.Id))
            {
                throw new RestParsingException($"value of {nameof(RestSecObject.ChildObjects)} is incorrect, because object cannot be moved under itself or its descendant");
            }

            config.ChannelsConfig.GetParentSecObject(childSecObject.Id).childObjects.Remove(childSecObject);
            secObject.childObjects.Add(childSecObject);
        });
    }
}
