/*
 * Declares a disposable session that either fetches the common config for a user and server URL or
 * applies raw config bytes.
 */
using System;
using Gardalor;
using Gardalor.ConfigProviding;
using Gardalor.Config;

public interface IConfigSession : IDisposable
{
    CommonConfig TryGetConfigForUser(AuthInfo authInfo, string serverUrl, bool isImportantRequest);
    CommonConfig GetConfigForUserInternal(AuthInfo authInfo, string serverUrl);
    void ApplyConfigBytes(byte[] configBytes);
}
