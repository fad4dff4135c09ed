using System;
using System.Collections.Generic;

namespace Gardalor.Analysis
{
    /// <summary>
    /// Основной класс, который используется и врапится в <see cref="Gardalor.Action_.ExternalAction">Действие типа Analyzer</see>
    /// </summary>
    public abstract class VideoAnalyst : IDisposable
    {
        /// <summary>
        /// Делегат, который описывает механизм отсылки оповещений по ивенту
        /// </summary>
        public Gardalor.Action_.GenerateEventDelegate GenerateEvent;

        /// <summary>
        /// Делегат, описывающий возможность замены <see cref="MotionDetector">детектора движения</see>
        /// </summary>
        public ReplaceMotionDetectorDelegate ReplaceMotionDetector;
        
        /// <summary>
        /// Инициализация аналитика
        /// </summary>
        /// <param name="id">Устанавливает идентификатор класса для ведения журнала</param>
        /// <param name="analystToolSet">Набор сервисов для аналитика</param>
        /// <param name="pluginEnv">Окружение плагина</param>
        public abstract void Initialize(Guid id, IPluginAnalystToolSet analystToolSet, PluginEnvironment pluginEnv);
        
        /// <summary>
        ///  Обработка изображения. motionMap может и не содержать информации о движении, но передаётся для уже найдённого движения
        /// </summary>
        public abstract void Process(ImageData image, MotionMap motionMap, BackgroundImage background);
        
        /// <summary>
        /// Вызывается, чтобы ОБЯЗАТЕЛЬНО высвободить все отведенные ресурсы.
        /// </summary>
        public abstract void Dispose();
        
        /// <summary>
        /// Устанавливает настройки, действующие на аналитик. Вызывается каждый раз, когда что-либо меняется в настройках.
        /// </summary>
        /// <remarks>Фильтрация событий происходит выше</remarks>
        public abstract PluginSettings SetSettings(Guid channel, ISettingsHost settingsHost, PluginSettings settings);

        /// <summary>
        /// Обработка изображения, переданного в виде <see cref="IReferencedImage"/>
        /// </summary>
        public virtual void Process(IReferencedImage image, MotionMap motionMap, BackgroundImage background) { }

        /// <summary>
        /// если необходимо использовать изображения в сжатом состоянии для обработки - данный метод переопределить с возвратом в функции true
        /// </summary>
        public virtual Boolean SupportsPartlyDecodedFrames {
            // False by default, so the analyst gets fully decoded frames.
            get { return false; }
        }

        /// <summary>
        /// Если нужен фон - переопределить, возвращая true
        /// </summary>
        public virtual bool NeedBackground {
            // False by default, so no background needs to be built for this analyst.
            get { return false; }
        }

        /// <summary>
        /// Zero means no lower limit on the interval between frames delivered to the analyst.
        /// </summary>
        public virtual TimeSpan MinTimeBetweenFrames {
            get { return TimeSpan.Zero; }
        }

        /// <summary>
        /// TimeSpan.MaxValue means no upper limit on the gap between frames.
        /// </summary>
        public virtual TimeSpan MaxTimeBetweenFrames {
            get { return TimeSpan.MaxValue; }
        }

        /// <summary>
        /// Устанавливает формат цвета кадра. Преобразовывает в него перед передачей в Analyst
        /// </summary>
        public virtual VAPixelFormat PixelFormat {
            // Frames are converted to this format before Process is called; BGR24 is the default.
            get { return VAPixelFormat.BGR24; }
        }

        /// <summary>
        /// Обрабатывает команду, переданную аналитику
        /// </summary>
        /// <param name="cmdObj">Объект команды</param>
        /// <returns>Возвращает объект, который возможно получить в клиенте</returns>
        public virtual object ProcessCommand(object cmdObj) {
            // Null is what the client gets when an analyst does not handle commands.
            return null;
        }

        /// <summary>
        /// Сервисная функция для получения дополнительной информации аналитика
        /// </summary>
        /// <returns>Любой объект с дополнительной информацией</returns>
        public virtual object GetAdditionalInfo() {
            return null;
        }
        /// <summary>
        /// Сервисная функция для получения дополнительной информации аналитика
        /// </summary>
        /// <returns>Любой объект с дополнительной информацией</returns>
        public virtual object GetAdditionalInfo(params object[] parameters) {
            return null;
        }

        /// <summary>
        /// Сериализация настроек из JSON-строки
        /// </summary>
        [Obsolete("SerializeSettingsJsonString is deprecated")]
        public virtual byte[] SerializeSettingsJsonString(string settings) {
            // Always returns null unless overridden.
            return null;
        }

        /// <summary>
        /// Возвращает настройки в виде JSON. Работать должен в паре с методом <see cref="VideoAnalyst.SetSettings(string)">SetSettings(string json)</see>
        /// </summary>
        public virtual string GetJsonSettings() {
            // Null means the analyst has no JSON settings. It must match what SetSettings(string)
            // accepts.
            return null;
        }

        /// <summary>
        /// Устанавливает настройки из JSON. Работать должен в паре с методом <see cref="VideoAnalyst.GetJsonSettings">GetJsonSettings()</see>
        /// </summary>
        /// <remarks>
        /// В случае, если у данного аналитика вообще нет настроек, можно забить на обработку данной процедуры
        /// </remarks>
        public virtual void SetSettings(string jsonSettings) { }

        /// <summary>
        /// Возвращает настройки в двоичном виде
        /// </summary>
        public virtual byte[] GetBinarySettings()
        {
            // Null means the analyst has no binary settings.
            return null;
        }

        /// <summary>
        /// Устанавливает настройки из двоичного вида
        /// </summary>
        public virtual void SetSettings(byte[] binarySettings)
        {
            // ignored...
        }

        /// <summary>
        /// Если аналитик работает с зонами, то выдавая этот массив зон, клиент сможет прорисовывать их и редактировать
        /// </summary>
        public virtual List<VideoAnalystZone> GetZones(object channelSpecificSettings) {
            // An empty list, never null, means there are no zones for the client to draw.
            return new List<VideoAnalystZone>();
        }

        /// <summary>
        /// Если необходим доступ к референсному кадру, необходимо переопределить этот метод с возвратом true
        /// </summary>
        public virtual Boolean NeedReferencedImage() {
            // False by default, so the referenced-image overload of Process is not required.
            return false;
        }

        /// <summary>
        /// Данный метод объявляет необходимость получения видеокадров аналитиком
        /// </summary>
        public virtual Boolean NeedVideoFrames() {
            // True by default. Return false if the analyst does not need video frames at all.
            return true;
        }



    }
}
