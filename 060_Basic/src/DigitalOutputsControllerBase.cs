/*
 * Base for digital-output controllers. The parameterized constructor copies the address, the
 * narrow flag and the login and password from ConnectionParameters into protected fields, and
 * subclasses implement SetOutput and GetOutputsStates. Reinitialization and CleanUp do nothing by
 * default, and GetCapabilities returns the Capabilities field, which nothing here assigns.
 */
using System.Collections.Generic;
using System.Net;
using Gardalor.IpDevices.IO;
using Gardalor.RealTimeFrameProviding;

public abstract class DigitalOutputsControllerBase : IDigitalOutputsController
{
    protected ConnectionParameters ConParams;
    protected string Address;
    protected DigitalOutputsCapabilities Capabilities;
    protected bool IsNarrow;
    protected readonly StateFlag ConnectionFlag = new StateFlag(false);
    protected NetworkCredential Credential = new NetworkCredential();

    /// <summary>
    /// Leaves ConParams, Address and Capabilities unassigned; only Credential and the false
    /// ConnectionFlag are initialized.
    /// </summary>
    protected DigitalOutputsControllerBase()
    {
    }

    protected DigitalOutputsControllerBase(ConnectionParameters conParams)
    {
        ConParams = conParams;
        IsNarrow = conParams.IsNarrow;
        Address = conParams.Address;
        Credential.UserName = conParams.Login;
        Credential.Password = conParams.Password;
    }

    public virtual void Reinitialization()
    {
    }

    public virtual void CleanUp()
    {
    }

    public virtual DigitalOutputsCapabilities GetCapabilities()
    {
        return Capabilities;
    }

    public abstract void SetOutput(int portId, int value);

    public abstract void SetOutput(int portId, DigitalImpulse[] pulses);

    public abstract List<DigitalPort> GetOutputsStates();
}
