using System;
using System.Collections.Generic;

namespace Gardalor.Config
{
    [Serializable]
    public class BotUser
    {
    }

}
