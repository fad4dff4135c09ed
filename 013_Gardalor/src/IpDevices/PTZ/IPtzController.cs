using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using Gardalor.Events;

namespace Gardalor.IpDevices.PTZ
{
    [SuppressMessage("ReSharper", "IdentifierTypo")]
    public interface IPtzController
    {
        void Reinitialization();
        void CleanUp();
        
        PtzCapabilities GetCapabilities();


# region Настраиваемые позиции (пресеты)
        /// <summary>
        /// Возвращает имена заранее установленных позиций (пресетов).
        /// </summary>
        string[] GetPresetsNames();

        /// <summary>
        /// Установить заранее заданную позицию (пресет) камеры.
        /// </summary>
        void SetPresetPosition(int presetIndex);

        /// <summary>
        /// Отправить камеру в начальное положение.
        /// </summary>
        void MoveToHome();

        /// <summary>
        /// Остановиться.
        /// </summary>
        void Stop();
# endregion


#region Поворот камеры: PTZ камеры с возможностью поворота
        /// <summary>
        /// The speed signs choose the direction.
        /// </summary>
        void StepMove(int panSpeed, int tiltSpeed);
        /// <summary>
        /// Keeps moving until Stop is called.
        /// </summary>
        void ContiniousMove(int panSpeed, int tiltSpeed);
# endregion


#region Управление Zoom
        /// <summary>
        /// Изменить zoom на значение step.
        /// </summary>
        /// <param name="step">Значение изменения zoom'а в условных единицах. Диапазон [1 - 7].</param>
        void StepZoomIn(int step);

        /// <summary>
        /// Изменить zoom на значение abs(step).
        /// </summary>
        /// <param name="step">Значение изменения zoom'а в условных единицах. Диапазон [1 - 7].</param>
        void StepZoomOut(int step);

        /// <summary>
        /// Keeps zooming until Stop is called.
        /// </summary>
        void ContiniousZoomIn(int speed);
        void ContiniousZoomOut(int speed);

        /// <summary>
        /// Возвращает максимальный zoom камеры.
        /// </summary>
        /// <returns></returns>
        double GetMaxZoomFactor();

        /// <summary>
        /// Возвращает текущий zoom камеры.
        /// </summary>
        /// <returns></returns>
        double GetCurrentZoomFactor();

        /// <summary>
        /// Установить zoom к некоторому конкретному значению.
        /// </summary>
        /// <param name="factor">Значение в лекомых GetCurrentZoomFactor - GetMaxZoomFactor.</param>
        void SetZoomFactor(double factor);

        /// <summary>
        /// Приблизить.
        /// </summary>
        void ZoomTele();

        /// <summary>
        /// Отдалить.
        /// </summary>
        void ZoomWide();
#endregion


#region Поворот камеры к точке
        /// <summary>
        /// point is given in frame pixels; frameSize lets the device scale it.
        /// </summary>
        void MoveTo(Point point, Size frameSize);
        void ShowRect(Rectangle rect, Size frameSize);
#endregion


# region Фокус
        void SetAutoFocus();

        /// <summary>
        /// step is a relative amount, like the zoom step.
        /// </summary>
        void FocusFar(int step);
        void FocusNear(int step);

        /// <summary>
        /// Keeps focusing until Stop is called.
        /// </summary>
        void ContiniousFocusFar(int speed);
        void ContiniousFocusNear(int speed);
# endregion


#region Диафрагма
        void SetAutoIris();

        /// <summary>
        /// step is a relative amount.
        /// </summary>
        void IrisOpen(int step);
        void IrisClose(int step);

        void ContiniousIrisOpen(int speed);
        void ContiniousIrisClose(int speed);
#endregion


# region ИК-подсветка
        /// <summary>
        /// Включить ИК-подсветку.
        /// </summary>
        void TurnOnInfraredLight();

        /// <summary>
        /// Выключить ИК-подсветку.
        /// </summary>
        void TurnOffInfraredLight();
# endregion


# region Стеклоочиститель
        /// <summary>
        /// Включить стеклоочиститель.
        /// </summary>
        void TurnOnWiper();

        /// <summary>
        /// Выключить стеклоочиститель.
        /// </summary>
        void TurnOffWiper();

        /// <summary>
        /// Даёт команду стеклоочистителю сделать один проход с подачей жидкости.
        /// </summary>
        void RunWasher();
# endregion

    }
}
