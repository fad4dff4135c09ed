/*
 * Reports whether more than msDuration milliseconds have passed since lastTicks. A negative
 * difference, from Environment.TickCount wrapping around, also counts as over.
 */
using System;

namespace SolveTro
{
    public class Common {
        public static bool IsTimeOver(int lastTicks, double msDuration) {
        	int currTics = Environment.TickCount;
            
            // учитываем переполнение времени System.TickCount в unchecked
            int timeDelta = currTics - lastTicks;

            return timeDelta > msDuration || timeDelta < 0;
        }
    }
}
