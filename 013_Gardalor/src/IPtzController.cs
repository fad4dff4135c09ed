using System.Diagnostics.CodeAnalysis;

namespace Gardalor
{
     /// <summary>
    /// Контроллер PTZ-возможностей камеры.
    /// PTZ - механика камеры, механическое управление фокусным расстоянием.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.OrderingRules", "SA1202:ElementsMustBeOrderedByAccess", Justification = "Public method group.")]
    public interface IPtzController
    {
        /// <summary>
        /// Перезапустить контроллер.
        /// </summary>
        void Reinitialization();

        /// <summary>
        /// Освободить ресурсы внутренней реализации.
        /// </summary>
        void CleanUp();

        /// <summary>
        /// Получить возможности.
        /// </summary>
        /// <returns></returns>
        PtzCapabilities GetCapabilities();

        /// <summary>
        /// Получить все имена предустановок.
        /// </summary>
        /// <returns></returns>
        string[] GetPresetsNames();

        /// <summary>
        /// Установить камеру в предустановленную позицию по её порядковому номеру.
        /// </summary>
        /// <param name="presetIndex">Индекс пресета.</param>
        void SetPresetPosition(int presetIndex);

        /// <summary>
        /// Вернуть камеру в исходное положение.
        /// </summary>
        void MoveToHome();

        /// <summary>
        /// Остановить движение камеры при наличии этого функционала у камеры.
        /// </summary>
        void Stop();

        /// <summary>
        /// Движение камеры "прыжками" с заданной скоростью.
        /// </summary>
        /// <param name="panSpeed">Скорость движения по параметру Pan.</param>
        /// <param name="tiltSpeed">Скорость движения по параметру Tilt.</param>
        void StepMove(int panSpeed, int tiltSpeed);

        /// <summary>
        /// Непрерывное движение с заданной скоростью.
        /// </summary>
        /// <param name="panSpeed">Скорость движения по параметру Pan.</param>
        /// <param name="tiltSpeed">Скорость движения по параметру Tilt.</param>
        void ContiniousMove(int panSpeed, int tiltSpeed);

        /// <summary>
        /// Приближение рывками.
        /// </summary>
        /// <param name="step">Размер шага.</param>
        void StepZoomIn(int step);

        /// <summary>
        /// Отдаление рывками.
        /// </summary>
        /// <param name="step">Размер шага.</param>
        void StepZoomOut(int step);

        /// <summary>
        /// Приближение с заданной скоростью.
        /// </summary>
        /// <param name="speed">Скорость приближения.</param>
        void ContiniousZoomIn(int speed);

        /// <summary>
        /// Отдаление с заданной скоростью.
        /// </summary>
        /// <param name="speed">Скорость отдаления.</param>
        void ContiniousZoomOut(int speed);

        /// <summary>
        /// Получить максимальное значение масштаба.
        /// </summary>
        /// <returns></returns>
        double GetMaxZoomFactor();

        /// <summary>
        /// Получить текущее значение масштаба.
        /// </summary>
        /// <returns></returns>
        double GetCurrentZoomFactor();

        /// <summary>
        /// Установить масштаб.
        /// </summary>
        /// <param name="factor">Нужный масштаб.</param>
        void SetZoomFactor(double factor);

        /// <summary>
        /// Приближение на максимальное увеличение.
        /// </summary>
        void ZoomTele();

        /// <summary>
        /// Отдаление на минимальное увеличение.
        /// </summary>
        void ZoomWide();

        /// <summary>
        /// Центрирование камеры по точке.
        /// </summary>
        /// <param name="point"></param>
        /// <param name="frameSize"></param>
        void MoveTo(System.Drawing.Point point, System.Drawing.Size frameSize);

        /// <summary>
        /// Отобразить прямоугольник с передачей плоскости.
        /// </summary>
        /// <param name="rect"></param>
        /// <param name="frameSize"> Размер кадра видеопотока. </param>
        void ShowRect(System.Drawing.Rectangle rect, System.Drawing.Size frameSize);

        /// <summary>
        /// Установить на автоматический режим.
        /// </summary>
        void SetAutoFocus();

        /// <summary>
        /// Отдалить фокус.
        /// </summary>
        /// <param name="step"> Шаг на который нужно уменьшить фокус. </param>
        void FocusFar(int step);

        /// <summary>
        /// Приблизить фокус.
        /// </summary>
        /// <param name="step"></param>
        void FocusNear(int step);

        /// <summary>
        /// Отдалить фокус.
        /// </summary>
        /// <param name="speed"></param>
        void ContiniousFocusFar(int speed);

        /// <summary>
        /// Приблизить фокус.
        /// </summary>
        /// <param name="speed"></param>
        void ContiniousFocusNear(int speed);

        /// <summary>
        /// Установить в автоматический режим.
        /// </summary>
        void SetAutoIris();

        /// <summary>
        /// Открыть диафрагму.
        /// </summary>
        /// <param name="step"></param>
        void IrisOpen(int step);

        /// <summary>
        /// Закрыть диафрагму.
        /// </summary>
        /// <param name="step"></param>
        void IrisClose(int step);

        /// <summary>
        /// Открыть диафрагму.
        /// </summary>
        /// <param name="speed"></param>
        void ContiniousIrisOpen(int speed);

        /// <summary>
        /// Закрыть диафрагму.
        /// </summary>
        /// <param name="speed"></param>
        void ContiniousIrisClose(int speed);
    }
}
