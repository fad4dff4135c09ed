/*
 * Declares a disposable service handle with an explicit Release method.
 */
using System;
using Gardalor;

public interface ISessionHandle : IService, IDisposable
{
    void Release();
}
