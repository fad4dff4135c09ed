/*
 * Gives plugin definitions both as a list and as a map from Guid to definition.
 */
using System;
using System.Collections.Generic;

namespace Configurator.TabCameras.TabAnalyze
{
    internal interface IAnalystMapProvider
    {
        List<PluginDefinition> GetAllPluginDefinitions();
        Dictionary<Guid, PluginDefinition> GetIdPluginDefinitionDictionary();
    }
}
