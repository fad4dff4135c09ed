/*
 * Declares a disposable factory that opens new data sessions.
 */
using System;

internal interface IDataSessionFactory : IDisposable
{
    IDataSession OpenSession();
}
