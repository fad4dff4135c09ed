/*
 * Loads PTZ tours and saves them back, both as PtzTourVm sequences.
 */
using System.Collections.Generic;

namespace Configurator.TabCameras.TabConnection.PtzTours
{
    internal interface IPtzToursProvider
    {
        IEnumerable<PtzTourVm> LoadTours();
        void SaveTours(IEnumerable<PtzTourVm> tourVms);
    }
}
