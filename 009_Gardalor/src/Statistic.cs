using System.Collections.Generic;

/// <summary>How often each server method was called since the server started.</summary>
public static class Statistic
{
    private static readonly Dictionary<string, long> Calls = new Dictionary<string, long>();

    public static void MethodCalled(string name)
    {
        lock (Calls)
        {
            long count;
            Calls.TryGetValue(name, out count);
            Calls[name] = count + 1;
        }
    }

}
