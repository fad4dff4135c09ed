using System;
using System.Collections.Generic;
using System.Linq;

namespace Gardalor.Archiving
{
    /// <summary>
    /// Класс используемый для описания определенного сравнения
    /// </summary>
    [Serializable]
    public class RawQueryOptionsItem
    {
        /// <summary>
        /// Колонка для сравнения
        /// </summary>
        public int ColIndex;

        /// <summary>
        /// Тип сравнения
        /// </summary>
        public ArchiveDbDataComparisonTypes DbDataComparisonTypes;

        /// <summary>
        /// Данные для сравнения
        /// </summary>
        public object Data;

        /// <summary>
        /// Порядок оператора сравнения
        /// </summary>
        public int CompareOrder;

        /// <summary>
        /// Returns the SQL operator text for the comparison type and throws for types the mapping
        /// does not cover.
        /// </summary>
        public string DbDataComparisonTypesString {
            get {
                return GetStringByDbDataComparisonTypes(DbDataComparisonTypes);
            }
        }

        /// <summary>
        /// CompareOrder is the group index; items that share it belong to one group and come back
        /// together from GetComparison.
        /// </summary>
        public RawQueryOptionsItem(int colIndex, ArchiveDbDataComparisonTypes dbDataComparisonTypes, object data, int order)
        {
            ColIndex = colIndex;
            DbDataComparisonTypes = dbDataComparisonTypes;
            Data = data;
            CompareOrder = order;
        }

        /// <summary>
        /// Данный метод используется для преобразования структуру DbDataComparisonTypes в строку
        /// </summary>
        /// <param name="types">Тип вывода</param>
        /// <returns>Возвращает строку, с типом вывода</returns>
        public static string GetStringByDbDataComparisonTypes(ArchiveDbDataComparisonTypes types) {
            // Only these seven types have a text form. Any other value throws ArgumentException,
            // so a new enum member must be added here before it is used in a query.
            switch (types) {
                case ArchiveDbDataComparisonTypes.Smaller:
                    return "<";
                case ArchiveDbDataComparisonTypes.SmallerOrEqual:
                    return "<=";
                case ArchiveDbDataComparisonTypes.Equal:
                    return "=";
                case ArchiveDbDataComparisonTypes.BiggerOrEqual:
                    return ">=";
                case ArchiveDbDataComparisonTypes.Bigger:
                    return ">";
                case ArchiveDbDataComparisonTypes.NotEqual:
                    // Not-equal uses the SQL form <> rather than !=.
                    return "<>";
                case ArchiveDbDataComparisonTypes.Like:
                    return "LIKE";
                default:
                    throw new ArgumentException();
            }
        }
    }
    /// <summary>
    /// Этот класс содержит опции для более сложных запросов чем просто отфильтровать по столбцу
    /// </summary>
    /// <remarks>
    /// Пример SQL-запроса, который обеспечивает поддержка RawQueryOptions
    /// SELECT * FROM sources|channels|event_types|events WHERE (col1 = a AND col2 &gt; b AND ( col3 = 'c' OR col4 &lt;&gt; 'd' OR col6 LIKE 'e') AND col7 &lt; 50) OR (col1 &lt;&gt; a AND col2 = b AND ( col3 = 'c' OR col4&lt;&gt; 'd' OR col6 LIKE 'e')) LIMIT limit OFFSET offset
    /// </remarks>
    [Serializable]
    public class RawQueryOptions
    {
        /// <summary>
        /// Данное поле отвечает за максимальное количество возвращаемых значений
        /// </summary>
        public int? Limit;

        /// <summary>
        /// Данное поле отвечает за 'сдвиг', т.е. является указателем с какой позиции производить выбор части строк из общего массива(задержка, номер страницы и тд.)
        /// </summary>
        public int? Offset;

        /// <summary>
        /// Это поле хранит максимальное значение порядка сравнения в выборке
        /// </summary>
        private int _maxCompareOrder;

        /// <summary>
        /// Сброс всех установок
        /// </summary>
        public void Clear() {
            // Resetting the counter lets the next comparison start again at group 0, matching the
            // emptied Comparisons list.
            _maxCompareOrder = 0;
            Limit = null;
            Offset = null;
            Comparisons.Clear();
            OrderByMap.Clear();
            UpdateMap.Clear();
        }

        /// <summary>
        /// Создает сравнение. Если будет вызываться несколько раз - все сравнения добавятся через условие or
        /// </summary>
        /// <param name="colIndex">Индекс колонки из всевозможного списка колонок данного типа таблиц</param>
        /// <param name="dbDataComparisonTypes">Тип сравнения</param>
        /// <param name="data">Данные для сравнения</param>
        public void AddComparison(int colIndex, ArchiveDbDataComparisonTypes dbDataComparisonTypes, object data) {
            // The post-increment gives this single comparison the current order and moves the
            // counter on. After three calls the groups have orders 0, 1 and 2, and
            // ComparisonsCount is 3.
            var group = new List<RawQueryOptionsItem>() { new RawQueryOptionsItem(colIndex, dbDataComparisonTypes, data, _maxCompareOrder++) };
            Comparisons.Add(group);
        }

        /// <summary>
        /// Создает группу сравнений с одним порядком сравнения. Если будет вызываться несколько раз - каждая группа добавится через условие or.
        /// Позиция в списках задает соответствие колонки, типа сравнения и данных для сравнения.
        /// </summary>
        /// <param name="colsList">Колонки</param>
        /// <param name="comparisonTypesList">Типы сравнения</param>
        /// <param name="dataList">Данные для сравнения</param>
        public void AddComparison(List<int> colsList, List<ArchiveDbDataComparisonTypes> comparisonTypesList, List<object> dataList) {
            // The three lists are matched by position, so they must all be non-null and the same
            // length.
            if (colsList == null || comparisonTypesList == null || dataList == null || colsList.Count != comparisonTypesList.Count || colsList.Count != dataList.Count) {
                throw new ArgumentException();
            }
            // An empty group is not added and does not use up an order number, so ComparisonsCount
            // stays unchanged.
            if (colsList.Count == 0) {
                return;
            }
            var group = new List<RawQueryOptionsItem>();
            for (var i = 0; i < colsList.Count; i++) {
                // Every item in the group gets the same order; the counter moves on only once,
                // after the whole group is added.
                group.Add(new RawQueryOptionsItem(colsList[i], comparisonTypesList[i], dataList[i], _maxCompareOrder));
            }
            Comparisons.Add(group);
            _maxCompareOrder++;
        }

        /// <summary>
        /// A column appears only once in the sort map; adding it again replaces its direction
        /// without adding a second entry.
        /// </summary>
        public void AddOrderBy(int colIndex, bool isAscending) {
            if (!OrderByMap.ContainsKey(colIndex)) {
                OrderByMap.Add(colIndex, isAscending);
            }
            else {
                OrderByMap[colIndex] = isAscending;
            }
        }

        /// <summary>
        /// As with sorting, a repeated column replaces the earlier value.
        /// </summary>
        public void AddUpdate(int colIndex, object value) {
            if (!UpdateMap.ContainsKey(colIndex)) {
                UpdateMap.Add(colIndex, value);
            }
            else {
                UpdateMap[colIndex] = value;
            }
        }

        /// <summary>
        /// Количество добавленных сравнений
        /// </summary>
        public int ComparisonsCount {
            // This counts groups, not single items: a call adding a group of three comparisons
            // counts as 1.
            get { return _maxCompareOrder; }
        }
        /// <summary>
        /// Количество сортировок
        /// </summary>
        public int OrderCount {
            get { return OrderByMap.Count; }
        }
        public List<List<RawQueryOptionsItem>> Comparisons = new List<List<RawQueryOptionsItem>>();
        public Dictionary<int, bool> OrderByMap = new Dictionary<int, bool>();
        public Dictionary<int, object> UpdateMap = new Dictionary<int, object>();

        /// <summary>
        /// Finds a group by the order of its first item, since all items in a group share that
        /// order. An unknown index returns a new empty list rather than null.
        /// </summary>
        public List<RawQueryOptionsItem> GetComparison(int comparisonIndex) {
            foreach (List<RawQueryOptionsItem> curComparison in Comparisons) {
                if (curComparison.Count > 0 && curComparison[0].CompareOrder == comparisonIndex) {
                    return curComparison;
                }
            }
            return new List<RawQueryOptionsItem>();
        }
    }
}
