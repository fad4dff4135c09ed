/*
 * Declares three delegates. Two share the same signature, a channel stream type plus a subscriber
 * id, and the third is a boolean test on a decoder.
 */
using System;
using System.Net.Sockets;

using Gardalor.IpDevices;
using Gardalor.Images;
using Gardalor.Decoders.Dialogs;

public delegate void ChannelStreamHandler(ChannelStreamTypes channelStreamType, Guid subscriberId);
public delegate void ChannelStreamNotifier(ChannelStreamTypes channelStreamType, Guid subscriberId);
public delegate bool DecoderPredicate(DecoderInstance decoder);
