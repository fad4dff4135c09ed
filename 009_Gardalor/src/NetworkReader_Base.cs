/*
 * Declares contracts for a network media reader: factories create request sessions and message
 * channels, a session opens a MediaSource by name with an AuthInfo, WriteBatch takes that source
 * with its RTP tracks and returns a byte-stream reader, and a pool rents and returns referenced
 * byte buffers.
 */
using System;
using System.Collections.ObjectModel;

using Gardalor;

internal interface IMessageChannel : IDisposable
{
	string ReceiveMessage();
	void SendMessage(string text);
	bool IsOpen { get; }
}

internal interface IByteStreamReader : IDisposable
{
	ushort ReadUInt16(TrackDescriptor descriptor);
	uint ReadUInt32(TrackDescriptor descriptor);
	/// <summary>
	/// Reads count segments as referenced byte buffers, given back in a ReferencedEnumerable.
	/// </summary>
	ReferencedEnumerable<IReferencedBytes> ReadSegments(int count);
}

internal interface ISessionFactory : IDisposable
{
	IRequestSession CreateSession();
}

internal interface IBytesPool
{
	/// <summary>
	/// Rent takes the memory manager to use; buffers go back to the pool through Return.
	/// </summary>
	IReferencedBytes Rent(IBytesMemoryManager memoryManager);
	void Return(IReferencedBytes bytes);
	int GetAvailableCount();
	void Clear();
	string RemoteAddress { get; }
}

internal interface IPayloadInfo
{
	ushort GetFlags(TrackDescriptor descriptor);
	uint GetHeaderSize();
}

/// <summary>
/// Has the same two operations as IRequestSession, but the session is passed in as the first
/// argument.
/// </summary>
internal interface ICredentialSessionFactory : ILastLoginProvider
{
	MediaSource OpenSessionStream(IRequestSession session, string name, IBytesMemoryManager memoryManager, AuthInfo authInfo);
	IByteStreamReader WriteBatch(IRequestSession session, MediaSource source, ReadOnlyCollection<RtpTrackInfo> tracks, IBytesMemoryManager memoryManager);
}

internal interface IRequestSession : ILastLoginProvider, IDisposable
{
	IByteStreamReader WriteBatch(MediaSource source, ReadOnlyCollection<RtpTrackInfo> tracks, IBytesMemoryManager memoryManager);
	MediaSource OpenStream(string name, IBytesMemoryManager memoryManager, AuthInfo authInfo);
}

internal interface ILastLoginProvider
{
	/// <summary>
	/// The result is nullable, so a login with no recorded time can give no value.
	/// </summary>
	System.Nullable<DateTime> GetLastLogin(string login, AuthInfo authInfo);
}

internal interface IMessageChannelFactory
{
	/// <summary>
	/// Three ways to get a channel: unnamed creation, named creation and opening by name, each
	/// taking a pool and a memory manager.
	/// </summary>
	IMessageChannel CreateChannel(IBytesPool pool, IBytesMemoryManager memoryManager);
	IMessageChannel CreateNamedChannel(IBytesPool pool, IBytesMemoryManager memoryManager, string name);
	IMessageChannel OpenNamedChannel(IBytesPool pool, IBytesMemoryManager memoryManager, string name);
}
