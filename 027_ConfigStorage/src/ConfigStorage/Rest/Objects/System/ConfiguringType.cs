/*
 * Names three configuring roles, numbered 0 to 2 in declaration order.
 */
using Newtonsoft.Json;

namespace ConfigStorage.Rest.Objects.System
{
    enum ConfiguringType
    {
        SeniorAdmin,
        JuniorAdmin,
        Operator
    }
}
