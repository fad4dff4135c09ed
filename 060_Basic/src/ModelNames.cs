/*
 * Process-wide map from model Guid to model name, filled by RegisterModelName and read by
 * GetModelName under one shared static lock. Unknown ids, and any exception during lookup, yield
 * an empty string after logging.
 */
using System;
using System.Collections.Generic;

public static class ModelNames
{
    static readonly object _locker = new object();
    /// <summary>
    /// Created lazily by the first registration and null before it.
    /// </summary>
    static Dictionary<Guid, string> _pool;

    public static string GetModelName(Guid id)
    {
        try
        {
            lock (_locker)
            {
                string modelName;
                // Before any registration _pool is null, so this lookup throws and the catch below
                // logs it and returns an empty string.
                if (!_pool.TryGetValue(id, out modelName))
                    modelName = string.Empty;
                return modelName;
            }
        }
        catch (Exception ex)
        {
            Logger.LogException(ex, "Ошибка получения названия модели по Id");
            return string.Empty;
        }
    }

    public static void RegisterModelName(Guid id, string modelName)
    {
        try
        {
            lock (_locker)
            {
                if (_pool == null)
                    _pool = new Dictionary<Guid, string>();
                // The first name registered for an id wins; later registrations with the same id
                // are ignored, not overwritten.
                if (!_pool.ContainsKey(id))
                    _pool.Add(id, modelName);
            }
        }
        catch (Exception ex)
        {
            Logger.LogException(ex, "Ошибка при добавлении соответствия Guid'a и названия модели");
        }
    }
}
