using HardHatDetection.Common;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Класс для трекинга обнаруженных объектов
/// </summary>
internal sealed class DetectivalneNixer
{
    private readonly List<TrajectoryTracker> _tracks = new List<TrajectoryTracker>(); // Реестр траекторий движения

    /// <summary>
    /// Обновить данные трекинга.
    /// </summary>
    /// <param name="samples">Вновь обнаруженные объекты</param>
    public void Update(IReadOnlyList<DetectionSample> samples)
    {
        // Сбрасываем признак актуальности траекторий движения
        foreach (var track in Tracks)
        {
            // Every track is aged before matching; a track that gets a new sample here is expected
            // to reset this counter inside AddSample, otherwise it would still count as missed.
            track.MissedFrames++;
        }

        // Сопоставляем траектории с объектами
        if (samples.Count > 0)
        {
            // Matching runs only when there are samples, so with an empty frame every track just
            // ages and may be dropped below.
            int[] matches = MatchSamples(samples);

            for (int i = 0; i < samples.Count; i++)
            {
                if (matches[i] >= 0)
                {
                    // matches[i] is the index of a track in Tracks, which is valid because no
                    // track is added or removed until matching finishes.
                    Tracks[matches[i]].AddSample(samples[i]);
                }
                else
                {
                    // A sample with no track close enough starts a new track of its own.
                    AddTrack(samples[i]);
                }
            }
        }

        // Stale tracks are removed last, so a track that matched in this frame is judged after its
        // counter has been updated.
        RemoveStaleTracks();
    }


    /// <summary>
    /// Получить информацию обо всех активных траекториях
    /// </summary>
    public IReadOnlyList<TrajectoryState> GetTrajectoryStates()
    {
        return Tracks.Select(t => t.GetCurrentState()).ToList();
    }

    internal const string TrackerTag = "Zr";
    /// <summary>
    /// Архив траекторий движения
    /// </summary>
    public List<TrajectoryTracker> Tracks => _tracks;


    /// <summary>
    /// Добавляем объект в архив не сопоставленных траекторий
    /// </summary>
    private void AddTrack(DetectionSample sample)
    {
        var track = new TrajectoryTracker();
        track.AddSample(sample);

        Tracks.Add(track);
    }

    /// <summary>
    /// Сопоставление новых объектов с уже известными траеториями
    /// </summary>
    /// <param name="samples">Список вновь обнаруженных объектов</param>
    /// <returns>
    /// Для каждого вновь обнаруженного объекта индекс траектории,
    /// с которой он сопоставлен, или -1.
    /// </returns>
    private int[] MatchSamples(IReadOnlyList<DetectionSample> samples)
    {
        // Every sample starts unmatched (-1), so with no tracks every sample becomes a new track.
        int[] result = Enumerable.Repeat(-1, samples.Count).ToArray();
        if (Tracks.Count == 0)
        {
            return result;
        }

        // Ищем новый объект с минимальным отклонением от последней позиции траектории
        for (int i = 0; i < Tracks.Count; i++)
        {
            double minDistance = double.MaxValue;
            // int.MinValue marks "no candidate found"; the check below relies on it being
            // negative.
            int minDistanceIndex = int.MinValue;
            DetectionSample minObject = null;

            // Tracks are matched in list order, and each one takes the nearest sample that is
            // still free, so an older track can take a sample that a later track was closer to.
            var sample = Tracks[i].Samples.LastOrDefault();

            for (int j = 0; j < samples.Count; j++)
            {
                // Samples that are already taken are skipped, so one sample never goes to two
                // tracks.
                if (result[j] >= 0)
                {
                    continue;
                }

                var distance = CenterDistance(sample, samples[j]);
                // A negative distance means one of the samples was null; using !(<) also rejects
                // NaN.
                if ((distance < 0.0) || !(distance < minDistance))
                {
                    continue;
                }

                minDistanceIndex = j;
                minDistance = distance;
                minObject = samples[j];
            }

            // The match is kept only when the center moved less than the allowed travel. With a
            // zero or negative time gap the limit is at most 0, so no match is possible.
            if ((minDistanceIndex >= 0) && (minDistance < MaxTravelDistance(sample, minObject)))
            {
                result[minDistanceIndex] = i;
            }
        }

        return result;
    }

    /// <summary>
    /// Удаление слишком старых объектов
    /// </summary>
    private void RemoveStaleTracks()
    {
        // With 3 the track is dropped on its third frame in a row without a match. This is a
        // literal, separate from TrackingSettings.MaxMissedFrames = 4.
        Tracks.RemoveAll(t => t.MissedFrames >= 3);
    }

    /// <summary>
    /// Вычисление расстояние, которое мог пройти объект от последней зафиксированной позиции,
    /// если он, например, бежит. Скорость - ширина объекта за 0.5 сек.
    /// Помнить об ошибках синхронизации!!!
    /// </summary>
    /// <param name="s">Предыдущая позиция</param>
    /// <param name="t">Новая позиция</param>
    private static double MaxTravelDistance(DetectionSample s, DetectionSample t)
    {
        if (s == null || t == null)
        {
            return 0.0;
        }

        double tx_diff = (t.LocalTime - s.LocalTime).TotalSeconds;
        // The speed limit is the mean width per 0.5 s. Example: widths 40 and 60 with a gap of
        // 0.25 s give 50 * 0.25 / 0.5 = 25 pixels.
        return (s.TrackedRegion.Bounds.Width + t.TrackedRegion.Bounds.Width) / 2.0 * tx_diff / 0.5;
    }

    /// <summary>
    /// Вычисление расстния от центра прямоугольника, окружающий last до центра прямоугольника,
    /// окружающего recent
    /// </summary>
    /// <param name="s">Предыдущий объект</param>
    /// <param name="t">Объект для сопоставления</param>
    private static double CenterDistance(DetectionSample s, DetectionSample t)
    {
        if (s == null || t == null)
        {
            return -1.0;
        }

        double x1 = s.TrackedRegion.Bounds.X +
            s.TrackedRegion.Bounds.Width / 2.0;
        double y1 = s.TrackedRegion.Bounds.Y +
            s.TrackedRegion.Bounds.Height / 2.0;

        double x2 = t.TrackedRegion.Bounds.X +
            t.TrackedRegion.Bounds.Width / 2.0;
        double y2 = t.TrackedRegion.Bounds.Y +
            t.TrackedRegion.Bounds.Height / 2.0;

        // Euclidean distance between the box centers, in pixels.
        return System.Math.Sqrt((x1 - x2) * (x1 - x2) + (y1 - y2) * (y1 - y2));
    }
}
