namespace Gardalor
{
    /// <summary>
    /// Информация о приложении, в котором работает наше ПО
    /// </summary>
    public interface IPluginAppInfo
    {
        /// <summary>
        /// Брендовое имя приложения
        /// </summary>
        string BrandName { get; }

        /// <summary>
        /// Путь до приложения
        /// </summary>
        string AppPath { get; }

        /// <summary>
        /// Имя файла 
        /// </summary>
        string AppName { get; }

        /// <summary>
        /// Путь к папке, в которой хранится общая конфигурация приложения
        /// </summary>
        string CommonApplicationConfigPath { get; }

        /// <summary>
        /// Путь к папке клиентских планов этажей 
        /// </summary>
        string ClientPlansImagesPath { get; }
    }
}
