/*
 * A try-pattern lookup of a channel's full config: when none is found it returns false with a null
 * output; otherwise it outputs the config's ChDef and returns true.
 */
using System;

using Gardalor.Config;

internal static class 
  ChannelConfigExtensions {
  public static bool TryGetChannelDefinition(
    this
    IChannelsConfigReader channelsConfigReader,
    Guid channelId,
    out SecChannel channelDefinition) {
    channelDefinition = null;
    ChannelFullConfig config =
      channelsConfigReader.FindChannelConfig(channelId);
    if (config == null) {
      return false;
    }

    channelDefinition = config.ChDef;
    return true;
  }
}
