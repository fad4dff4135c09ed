/*
 * Declares a disposable channel that receives and sends text messages.
 */
using System;

internal interface IMessageChannel : IDisposable
{
    string ReceiveMessage();
    void SendMessage(string text);
}
