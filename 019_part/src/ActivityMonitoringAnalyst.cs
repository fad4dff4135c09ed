using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Gardalor.Analysis;
using Gardalor.RealTimeFrameProviding;
using Gardalor;
using ActivityMonitoring.Common;

/// <summary>
/// Модуль анализа видеосигнала, отслеживающий активность в зонах мониторинга.
/// </summary>
[Guid("C1E048A3-362B-4902-B588-51EA50A4B497")]
[PluginGUILocalizedName("Plugins.ActivityMonitoring.PluginName")]
[PluginHasSettings]
public class ActivityMonitoringAnalyst : VideoAnalyst
{

    // Интервал для вывода активной/неактивной зоны
    private static readonly TimeSpan _shortDelay = new TimeSpan(0, 0, 0, 2);

    // Интервал для отправки отчёта о состоянии зоны
    private static readonly TimeSpan _longDelay = new TimeSpan(0, 0, 1, 0);

    // Список мониторингованных зон
    private List<MonitoringZone> _monitoringZone;
    /// <summary>
    /// Both stay zero until the first non-null motion map arrives; Process uses a zero width
    /// to mean no map has been seen yet.
    /// </summary>
    private int _widthOfMotionMap;      // Ширина маски движения
    private int _heightOfMotionMap;     // Высота маски движения
    private DateTime _lastReportTime;   
    private DateTime _lastVisualisationTime;
    /// <summary>
    /// Both states are reset to Nothing on every frame, so a Generate or GenerateAndSave lasts for
    /// exactly one frame.
    /// </summary>
    private EventState _visualisationEventState;
    private EventState _reportEventState;

    private enum EventState
    {
        Nothing,
        Generate,
        GenerateAndSave
    };

    #region Реализация интерфейса VideoAnalyst
    /// <summary>
    /// Вызывается при загрузке плагина. В случае ошибок возможны исключения
    /// </summary>
    public override void Initialize(Guid cameraId, IPluginAnalystToolSet host, PluginEnvironment pluginEnvironment)
    {
        // The cast throws InvalidCastException if the channel settings are of another type; the
        // copy made next is what the zones are taken from.
        var ust = (ActivityMonitoringSettings)pluginEnvironment.pluginSettings.channelSpecificSettings;
        var settings = new ActivityMonitoringSettings(ust);

        // Загружаем список мониторингованных зон
        _monitoringZone = settings.MonitoringZones;           

        // Инициализируем переменные, хранящие время последней отправки событий
        _lastVisualisationTime = DateTime.Now.Subtract(TimeSpan.FromMinutes(1));
        // Setting both times one minute back means the first frame with a known map already
        // exceeds both the 2 s and the 1 min intervals, so both event kinds are sent at once.
        _lastReportTime  = DateTime.Now.Subtract(TimeSpan.FromMinutes(1));

    }

    /// <summary>
    /// Обработка маски движения. В случае ошибок возможны исключения
    /// </summary>
    /// <param name="imageData">Изображение без оверлеев</param>
    /// <param name="motionMap">Маска движения</param>
    public override void Process(ImageData imageData, MotionMap motionMap, BackgroundImage backgroundImage)
    {
        // Обновление зон
        if (motionMap != null)      // Если в объекте передали маску движения
        {
            // Если ширина или высота маски движения не совпадает с заданым разрешением в зонах, значит качество изменилось
            if ((_widthOfMotionMap != motionMap.Width) || (_heightOfMotionMap != motionMap.Height))
            {
                // Сохраняем параметры ширины и высоты маски движения
                _widthOfMotionMap = motionMap.Width;
                // InitZone runs only when the size changes, for example from 0x0 to 320x240 on the
                // first map, so the zone pixel maps always match the current map size.
                _heightOfMotionMap = motionMap.Height;

                // Обновляем параметры каждой зоны на новые
                foreach (var tZoneData in _monitoringZone)
                    tZoneData.InitZone(motionMap.Width, motionMap.Height, imageData.Timestamp);
            }
        }

        // Если ширина маски движения не задана ни разу, то пропускаем метод
        if (_widthOfMotionMap == 0)
            return;

        // Checking the timers once before the loop means every zone reports in the same frame, not
        // just the first one.
        _visualisationEventState = EventState.Nothing;
        _reportEventState = EventState.Nothing;
        // Проверяем, пора ли послать события для визуализации
        if (DateTime.Now.Subtract(_lastVisualisationTime) > _shortDelay)
        {
            _visualisationEventState = EventState.Generate;
            // The next visualisation waits a full 2 s from this frame, not from the scheduled
            // time, so with slow frames the interval drifts later.
            _lastVisualisationTime = DateTime.Now;
        }

        // Проверяем, пора ли послать события отчёта о состоянии зон
        if (DateTime.Now.Subtract(_lastReportTime) > _longDelay)
        {
            _reportEventState = EventState.GenerateAndSave;
            _lastReportTime = DateTime.Now;
        }

        // Перебираем поочередно все мониторингованные зоны
        foreach (var zone in _monitoringZone)
        {
            // Запоминаем состояние зоны
            var prvZoneState = zone.ActivityState;

            // Обновляем состояние и время активной зоны
            ProcessZone(zone, motionMap, imageData.Timestamp);

            // Если надо отправить событие для визуализации
            if (_visualisationEventState == EventState.Generate)
            {
                // Генерируем событие
                var vistorEvent = new ActivityMonitoringVisualisatorEvent(zone.ZoneRect, zone.Id, (int)zone.ActivityState);
                GenerateEvent(vistorEvent, false);
            }

            // Если надо отправить событие отчёта
            if (_reportEventState == EventState.GenerateAndSave)
            {
                // генерируем событие
                var reportEvent = new ActivityMonitoringReportEvent(zone.Id, zone.ActivityState);
                GenerateEvent(reportEvent, false);
            }

            // В зависимости о состояния зоны передаем события
            switch (zone.ActivityState)
            {
                // Only a change into Active or WaitingForInactivity raises an event; a change to
                // NotActive raises none.
                case Activity.Active:
                    // Если зона была активна, то не генерим событие
                    if (prvZoneState == Activity.Active) break;

                    // Передаем событие смены состояния зоны
                    var zoneActiveEvent = new ActivityMonitoringActiveEvent(zone.ZoneRect, zone.Id);
                    GenerateEvent(zoneActiveEvent, false);
                    break;
                case Activity.WaitingForInactivity:
                    // Если зона уже была в этом состоянии, то не генерим событие
                    if (prvZoneState == Activity.WaitingForInactivity) break;

                    // Передаем событие смены состояния зоны
                    var zoneWaitingEvent = new ActivityMonitoringInactiveEvent(zone.ZoneRect, zone.Id);
                    // Only the inactivity event is sent with true; every other event here uses
                    // false.
                    GenerateEvent(zoneWaitingEvent, true);
                    break;
            }
        }
    }

    /// <summary>
    /// Вызывается при выгрузке плагина
    /// </summary>
    public override void Dispose()
    {
        // Не обрабатывается
    }

    /// <summary>
    /// Получает сохранненые настройки зон
    /// </summary>
    /// <param name="cameraId">Идентификатор камеры</param>
    /// <returns>Объект настроек</returns>
    public override PluginSettings SetSettings(Guid cameraId, ISettingsHost host, PluginSettings settingsSnapshot)
    {
        return settingsSnapshot;
    }

    /// <summary>
    /// Признак потокобезопасности анализатора
    /// </summary>
    public bool IsThreadSafe
    {
        // This is true even though Process changes shared fields and zone state without any
        // locking.
        get { return true; }
    }

    /// <summary>
    /// Возвращает список зон для отображения в мониторинге
    /// </summary>
    /// <returns>Список зон активности</returns>
    public override List<VideoAnalystZone> GetZones(object xmlSettings)
    {
        var zList = new List<VideoAnalystZone>();

        var values = xmlSettings as ActivityMonitoringSettings;
        if (values == null || values.MonitoringZones == null)
            return zList;

        // Zones come from the settings passed in, not from the ones loaded in Initialize.
        zList.AddRange(values.MonitoringZones.Select(zone => new VideoAnalystZone(zone.Id, zone.Name)));

        return zList;
    }
    #endregion

    #region Вспомогательные методы
    /// <summary>
    /// The order matters: LastMotionTime must be set before GetActivityState, which measures the time
    /// without motion from it.
    /// </summary>
    private static void ProcessZone(MonitoringZone zone, MotionMap motionMap, DateTime motionMapTimestamp)
    {
        var motion = 0.0;
        // если карта движения определена
        if (motionMap != null)
        {
            // проверить, есть ли движение в текущем кадре в данной зоне
            motion = IsMovementPresented(motionMap, zone);

            // если в текущем кадре в зоне было движение
            if (motion > 0)
                zone.LastMotionTime = motionMapTimestamp;
        }

        // вычислить новое состояние. При этом обновляются внутренние состояния зоны.
        zone.ActivityState = GetActivityState(zone, motionMapTimestamp, motion > 0);
    }


    /// <summary>
    /// Проверка, есть ли движение в данной зоне
    /// </summary>
    /// <param name="map">Матрица движения</param>
    /// <param name="zone">Зона мониторинга</param>
    /// <returns>есть ли в данной зоне движение</returns>
    private static double IsMovementPresented(MotionMap map, MonitoringZone zone)
    {
        // Each break exits only the inner loop, so scanning carries on over the other columns and
        // objects after a hit.
        var isMap = false;
        var isMObj = false;

        // Зафиксируем границы мониторингованной зоны
        var startX = (int)Math.Round(zone.ZoneRect.X * map.Width);
        var startY = (int)Math.Round(zone.ZoneRect.Y * map.Height);
        var endX = (int)Math.Round((zone.ZoneRect.X + zone.ZoneRect.Width) * map.Width);
        var endY = (int)Math.Round((zone.ZoneRect.Y + zone.ZoneRect.Height) * map.Height);

        // Если в мониторингованной зоне есть движение, то выдаем результат
        for (var i = startX; i < endX; i++)
            for (var j = startY; j < endY; j++)
                if (zone.pixelMap[j, i] > 0)
                    if (map.motionObjectMap[j, i] > 0)
                    {
                        isMap = true;
                        break;
                    }

        // Если движущийся объект попадает в мониторингованную зону, то выдаем результат
        foreach (var item in map.motionObjects)
        {
            // Фиксируем границу каждого движущегося объекта
            var rect = item.GetRect();
            var right = (int)Math.Round(rect.Right);
            var bottom = (int)Math.Round(rect.Bottom);
            var x0 = (int)Math.Round(rect.X);
            // Object rectangles are used as map coordinates directly, without scaling.
            for (var i = x0; i < right; i++)
                for (var y0 = (int)Math.Round(rect.Y); y0 < bottom; y0++)
                    // Если точка движущегося объекта внутри зоны мониторинга
                    if (zone.pixelMap[y0, i] > 0)
                    {
                        isMObj = true;
                        break;
                    }
        }

        // The result is only ever 1 or 0; the caller checks it with > 0.
        if (isMap || isMObj)
            return 1;

        return 0;
    }

    /// <summary>
    /// Получить состояние зоны
    /// </summary>
    /// <param name="zone">Зона анализа</param>
    /// <param name="currentTime">Время, для которого нужно получить состояние зоны</param>
    /// <param name="motion">В зоне было движение в текущем кадре</param>
    /// <returns>Состояние зоны</returns>
    private static Activity GetActivityState(MonitoringZone zone, DateTime currentTime, bool motion)
    {
        // Active only with motion in this frame (the zone's start, the first frame's time, is not
        // motion). NotActive while the time since the last motion is under InactiveTime. Otherwise
        // WaitingForInactivity. With InactiveTime of 10 s, a zone whose last motion was 12 s ago is
        // WaitingForInactivity.
        return motion ? Activity.Active
            : currentTime - zone.LastMotionTime < zone.InactiveTime ? Activity.NotActive
            : Activity.WaitingForInactivity;
    }
    #endregion

}
