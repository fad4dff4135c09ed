using System;

namespace Gardalor.Analysis
{
    /// <summary>
    /// These are the same six values as BasePerspectiveInitialiseSettings, stored plainly without
    /// any conversion step.
    /// </summary>
    [Serializable]
    public class PerspectiveSettings
    {
        /// <summary>
        /// Х-координата первой точки
        /// </summary>
        public double X1;

        /// <summary>
        /// Y-координата первой точки
        /// </summary>
        public double Y1;

        /// <summary>
        /// H-координата первой точки
        /// </summary>
        public double H1;

        /// <summary>
        /// Х-координата второй точки
        /// </summary>
        public double X2;

        /// <summary>
        /// Y-координата второй точки
        /// </summary>
        public double Y2;

        /// <summary>
        /// H-координата второй точки
        /// </summary>
        public double H2;


    }

    public static class PerspectiveSettingsExtension
    {
        /// <summary>
        /// Copies the six coordinates one to one; a null argument throws NullReferenceException.
        /// </summary>
        public static PerspectiveSettings ToNewPerspectiveSettings(this Gardalor.Analysis.BasePerspectiveInitialiseSettings oldPerspectiveInitialiseSettings)
        {
            return new PerspectiveSettings()
            {
                H1 = oldPerspectiveInitialiseSettings.H1,
                H2 = oldPerspectiveInitialiseSettings.H2,
                X1 = oldPerspectiveInitialiseSettings.X1,
                X2 = oldPerspectiveInitialiseSettings.X2,
                Y1 = oldPerspectiveInitialiseSettings.Y1,
                Y2 = oldPerspectiveInitialiseSettings.Y2
            };
        }
    }

    /// <summary>
    /// Kept so older serialized settings can still be read; ToNewPerspectiveSettings converts them
    /// to the new type.
    /// </summary>
    [Obsolete("BasePerspectiveInitialiseSettings is deprecated! Use PerspectiveSettings instead")]
    [Serializable]
    public abstract class BasePerspectiveInitialiseSettings
    {
        /// <summary>
        /// Х-координата первой точки
        /// </summary>
        public double X1;

        /// <summary>
        /// Y-координата первой точки
        /// </summary>
        public double Y1;

        /// <summary>
        /// H-координата первой точки
        /// </summary>
        public double H1;

        /// <summary>
        /// Х-координата второй точки
        /// </summary>
        public double X2;

        /// <summary>
        /// Y-координата второй точки
        /// </summary>
        public double Y2;

        /// <summary>
        /// H-координата второй точки
        /// </summary>
        public double H2;

        /// <summary>
        /// Тип преобразования клиентских координат в координаты внутри клиента
        /// </summary>
        /// <param name="frameSize">Размер изображения для анализа</param>
        /// <param name="screenStartPoint1">Первая точка в пространстве клиента в координатах клиента</param>
        /// <param name="screenH1">Расстояние первой точки в пространстве клиента в координатах клиента</param>
        /// <param name="screenStartPoint2">Вторая точка в пространстве клиента в координатах клиента</param>
        /// <param name="screenH2">Расстояние второй точки в пространстве клиента в координатах клиента</param>
        public abstract void SetSettings(System.Windows.Size frameSize, System.Windows.Point screenStartPoint1,
                                         double screenH1, System.Windows.Point screenStartPoint2, double screenH2);

        /// <summary>
        /// Конструктор по умолчанию используется в десериализации
        /// </summary>
        public BasePerspectiveInitialiseSettings() { }

        /// <summary>
        /// Конструктор класса BasePerspectiveInitialiseSettings
        /// </summary>
        /// <param name="frameSize">Размер изображения для анализа</param>
        /// <param name="screenStartPoint1">Первая точка в пространстве клиента в координатах клиента</param>
        /// <param name="screenH1">Расстояние первой точки в пространстве клиента в координатах клиента</param>
        /// <param name="screenStartPoint2">Вторая точка в пространстве клиента в координатах клиента</param>
        /// <param name="screenH2">Расстояние второй точки в пространстве клиента в координатах клиента</param>
        public BasePerspectiveInitialiseSettings(System.Windows.Size frameSize, System.Windows.Point screenStartPoint1, double screenH1, System.Windows.Point screenStartPoint2, double screenH2) {
            // This calls an abstract method from the base constructor, so the derived SetSettings
            // runs before the derived constructor body and before its field initializers.
            SetSettings(frameSize, screenStartPoint1, screenH1, screenStartPoint2, screenH2);
        }
    }

    /// <summary>
    /// Зона для аналитика
    /// </summary>
    [Serializable]
    public class VideoAnalystZone
    {
        /// <summary>
        /// Id and name are readonly, so a zone cannot be renamed after it is created.
        /// </summary>
        private readonly Guid _id;
        private readonly string _name;

        /// <summary>
        /// Guid зоны
        /// </summary>
        public Guid Id {
            get {
                return _id;
            }
        }

        /// <summary>
        /// Наименование зоны
        /// </summary>
        public string Name {
            get {
                return _name;
            }
        }

        public VideoAnalystZone(Guid id, string name) {
            _id = id;
            _name = name;
        }

        /// <summary>
        /// Returns the name, so lists show the zone name; a null name gives null.
        /// </summary>
        public override string ToString() {
            return Name;
        }
    }
}
