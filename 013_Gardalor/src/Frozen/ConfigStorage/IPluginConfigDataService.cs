/*
 * Fetches a stored plan as raw bytes by its Guid.
 */
using System;

namespace Gardalor.Frozen.ConfigStorage
{
    public interface IPluginConfigDataService : IService
    {
        byte[] GetPlan(Guid planId);
    }
}
