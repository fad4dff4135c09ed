/*
 * Keeps minimum, maximum, average and last value over a stream of raw items, with subclasses
 * turning a raw item into a number and deciding where a portion ends. Add folds each value into
 * the open portion. When IsPortionFull reports it complete, the portion's mean, minimum and
 * maximum are combined with those of earlier portions, at most AnalysePortions - 1 of which stay
 * in three queues of equal length. Every access to the shared fields happens under ObjLocker, and
 * the subclass hooks run while it is held.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SolveTro.Stat
{
    /// <summary>
    /// Это базовый класс для представления статистики, работающий только с положительными положительными величинами.
    /// Кроме положительных величин (>=0), вычисляется средняя величина поступающих значений и минимальное, максимальное из значений.
    /// Входные величины группируются в очереди размером не более AnalysePortions. Статистика считается по очередям,
    /// причем значения очереди - последние поступившие.
    /// </summary>
    /// <typeparam name="T">The input flow data format</typeparam>
    public abstract class BaseFlowStatistics<T>
    {
        protected readonly object ObjLocker = new object();

        // Макс. размер очереди-массива - хранит размер контролируемой "группы"   
        protected readonly int AnalysePortions;

        // Index of elements in Portion
        protected int PortionIndexOfItems;

        /// <summary>
        /// Raw value of the open portion's first counted item, kept so IsPortionFull can measure
        /// the portion from it.
        /// </summary>
        protected T PortionFirstItemRawValue;

        private double _portionMaxValue;
        private double _portionMinValue;
        private double _portionAvgValue;

        /// <summary>
        /// The three queues are enqueued and dequeued together, one entry per closed portion; the 5
        /// is only an initial capacity.
        /// </summary>
        private readonly Queue<double> _portionsMaxValuesQueue = new Queue<double>(5);
        private readonly Queue<double> _portionsMinValuesQueue = new Queue<double>(5);
        private readonly Queue<double> _portionsAvgValuesQueue = new Queue<double>(5);

        /// <summary>
        /// Environment.TickCount in milliseconds at the last accepted value.
        /// </summary>
        private int _lastAddTicks;

        private double _min;
        private double _max;
        private double _avg;
        private double _last;

        public double Min
        {
            get
            {
                lock (ObjLocker)
                {
                    return _min;
                }
            }
        }

        public double Max
        {
            get
            {
                lock (ObjLocker)
                {
                    return _max;
                }
            }
        }

        public double Avg
        {
            get
            {
                lock (ObjLocker)
                {
                    return _avg;
                }
            }
        }

        public double Last
        {
            get
            {
                lock (ObjLocker)
                {
                    return _last;
                }
            }
        }

        protected BaseFlowStatistics(int analysePortions = 5)
        {
            lock (ObjLocker)
            {
                AnalysePortions = analysePortions;
            }
        }

        public void Add(T rawValue)
        {
            lock (ObjLocker)
            {
                var item = GetValue(rawValue);

                // A null value is ignored entirely: no counter, timestamp or Last changes.
                if (item == null) return;

                var value = item.Value;

                // Holds the running sum while the portion is open; it becomes the portion mean
                // when the portion closes.
                _portionAvgValue += value;
                _last = value;

                // The first item of a portion seeds its minimum and maximum.
                if (PortionIndexOfItems == 0)
                {
                    _portionMinValue = value;
                    _portionMaxValue = value;

                    PortionFirstItemRawValue = rawValue;
                }
                else
                {
                    if (_portionMinValue > value)
                    {
                        _portionMinValue = value;
                    }

                    if (_portionMaxValue < value)
                    {
                        _portionMaxValue = value;
                    }
                }

                PortionIndexOfItems++;

                // Checked after the item is counted, so the item that completes a portion belongs
                // to it.
                if (IsPortionFull(rawValue))
                {
                    _portionAvgValue /= PortionIndexOfItems;

                    //Если очередь полная - выкинем первые элементы оачереди, оставив свободным одно место для нового
                    while (_portionsAvgValuesQueue.Count >= AnalysePortions)
                    {
                        _portionsAvgValuesQueue.Dequeue();
                        _portionsMinValuesQueue.Dequeue();
                        _portionsMaxValuesQueue.Dequeue();
                    }

                    // Stored portions plus the one closing now; with AnalysePortions 5, four are
                    // kept and five are combined.
                    int avgLengthPortions = _portionsAvgValuesQueue.Count + 1;

                    var avgSum = _portionAvgValue + _portionsAvgValuesQueue.Sum();

                    // Avg is the unweighted mean of portion means: stored means 10 and 20 with a
                    // closing mean of 30 give (30 + 10 + 20) / 3 = 20, however many items each
                    // portion held.
                    _avg = avgSum / avgLengthPortions;

                    // Min and Max are rebuilt only from the retained portions, so an extreme from
                    // a portion dropped above no longer counts.
                    var minValue = _portionsMinValuesQueue.Concat(new[] { _portionMinValue }).Min();
                    _min = minValue;

                    var maxValue = _portionsMaxValuesQueue.Concat(new[] { _portionMaxValue }).Max();
                    _max = maxValue;

                    // Enqueued only after the results are computed, which is why the count above
                    // adds one.
                    _portionsAvgValuesQueue.Enqueue(_portionAvgValue);
                    _portionsMinValuesQueue.Enqueue(_portionMinValue);
                    _portionsMaxValuesQueue.Enqueue(_portionMaxValue);

                    // Обнулим данные
                    PortionIndexOfItems = 0;
                    _portionAvgValue = 0.0;
                    _portionMinValue = 0.0;
                    _portionMaxValue = 0.0;
                }
                else
                {
                    // While a portion is open, Max and Min are only widened by its extremes; they
                    // are rebuilt when it closes.
                    if (_max < _portionMaxValue)
                    {
                        _max = _portionMaxValue;
                    }
                    if (_min > _portionMinValue)
                    {
                        _min = _portionMinValue;
                    }
                }

                // Only accepted values refresh this timestamp.
                _lastAddTicks = Environment.TickCount;
            }
        }

        /// <summary>
        /// Resets the accumulated statistics and then, under the same lock, the subclass state
        /// through BaseClear.
        /// </summary>
        public void Clear()
        {
            lock (ObjLocker)
            {
                _portionsAvgValuesQueue.Clear();
                _portionsMinValuesQueue.Clear();
                _portionsMaxValuesQueue.Clear();

                PortionIndexOfItems = 0;
                PortionFirstItemRawValue = default(T);

                _portionAvgValue = 0.0;
                _portionMinValue = 0.0;
                _portionMaxValue = 0.0;

                _lastAddTicks = 0;

                _avg = 0.0;
                _max = 0.0;
                _min = 0.0;

                BaseClear();
            }
        }

        /// <summary>
        /// Вычисляет - актуальны ли показатели данной статистики (были ли вызовы соотвтетсвующего метода
        /// в периоде, указанномо в параметрах)
        /// </summary>
        /// <param name="actualPeriodMs">Длительность периода, за которую обновились показатели стситики</param>
        /// <returns></returns>
        public bool IsStatisticsActual(int actualPeriodMs = 5000)
        {
            lock (ObjLocker)
            {
                // True only if a value arrived within actualPeriodMs and at least one portion has
                // closed; for example, an Add 3000 ms ago gives true for the default 5000. The
                // unchecked int subtraction survives a TickCount wrap.
                return ((Environment.TickCount - _lastAddTicks) < actualPeriodMs) && (_portionsAvgValuesQueue.Count > 0);
            }
        }

        /// <summary>
        /// Returns the number to record for a raw item, or null to skip it.
        /// </summary>
        protected abstract double? GetValue(T rawValue);

        /// <summary>
        /// Receives the same raw item after it has been counted; true closes the portion.
        /// </summary>
        protected abstract bool IsPortionFull(T rawValue);

        protected abstract void BaseClear();
    }
}
