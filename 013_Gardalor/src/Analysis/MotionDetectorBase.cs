using System;
using System.Collections.Generic;

namespace Gardalor.Analysis
{
    /// <summary>
    /// Базовый детектор движения
    /// </summary>
    public abstract class MotionDetector
    {
        /// <summary>
        /// The zone list is shared with derived detectors; every public method that adds a zone
        /// calls OnZonesChanged afterwards.
        /// </summary>
        protected List<MDZone> zones = new List<MDZone>();

        protected bool isMcMotionDetector = false;
        protected bool isFullDecode;
        protected bool isNeedFullDecode = true;
        protected bool isPresentMV = true;
        protected Double fullAnalyzeFPS = 0;
        protected bool isShadowDetecting = false;
        public bool IsDrawMovingRects = false;
        public bool IsDebugWriting = false;
        protected bool isDisableMoveBorders = false;

        /// <summary>
        /// Основная функция детектора, находящая движение на кадре.
        /// Если возвращаемое значение == null - данные движения не были найдены
        /// </summary>
        /// <param name="width">Ширина кадра</param>
        /// <param name="height">Высота кадра</param>
        /// <param name="offset">Сдвиг буфера <paramref name="bgr24bytes"/></param>
        /// <param name="stride">Шаг кадра буфера <paramref name="bgr24bytes"/></param>
        /// <param name="bgr24bytes">Буфер кадра в формате BGR24</param>
        /// <param name="timestamp">Таймстемп кадра <paramref name="bgr24bytes"/></param>
        /// <returns><see cref="MotionMap"/> (как указатель на данные движения) или NULL (в случае отсутствия движения)</returns>
        public abstract MotionMap Detect(int width, int height, int offset, int stride, byte[] bgr24bytes, DateTime timestamp);


        /// <summary>
        /// Добавляет зону на весь кадр, в которой будут отмечаться движение
        /// </summary>
        public void AddFullFrameZone() {
            // The default zone covers the whole frame with noise level 0.3 and no minimum object
            // size.
            var zone = new MDZone();
            zones.Add(zone);
            OnZonesChanged();
        }

        /// <summary>
        /// Добавляет зону на весь кадр, в которой будут отмечаться движение с указанными параметрами
        /// </summary>
        /// <param name="minObjWidth">Минимальная ширина объекта, попадающего в данную зону</param>
        /// <param name="minObjHeight">Минимальная высота объекта, попадающего в данную зону</param>
        public void AddFullFrameZone(float minObjWidth, float minObjHeight) {
            // Noise level 0 here, unlike the parameterless overload, which uses 0.3.
            var zone = new MDZone(0, minObjWidth, minObjHeight);
            zones.Add(zone);
            OnZonesChanged();
        }

        /// <summary>
        /// Добавляет зону, в которой будут отмечаться движение
        /// </summary>
        /// <param name="zone">Добавляемая зона</param>
        public void AddZone(MDZone zone) {
            zones.Add(zone);
            OnZonesChanged();
        }

        /// <summary>
        /// Количество зон слежения детектора
        /// </summary>
        public int ZonesCount {
            get {
                return zones.Count;
            }
        }

        /// <summary>
        /// Called after every zone addition. Override it to rebuild data that depends on the zones.
        /// </summary>
        protected virtual void OnZonesChanged() {

        }

        public bool IsMcMotionDetector {
            get {
                return isMcMotionDetector;
            }
        }

        public bool IsFullDecode {
            get {
                return isFullDecode;
            }
            set {
                isFullDecode = value;
            }
        }

        public bool IsNeedFullDecode {
            get {
                return isNeedFullDecode;
            }
            set {
                isNeedFullDecode = value;
            }
        }
        public Double FullAnalyzeFPS {
            get {
                return fullAnalyzeFPS;
            }
            set {
                fullAnalyzeFPS = value;
            }
        }

        public bool IsPresentMV {
            get {
                return isPresentMV;
            }
            set {
                isPresentMV = value;
            }
        }

        public bool IsShadowDetecting {
            get {
                return isShadowDetecting;
            }
            set {
                isShadowDetecting = value;
            }
        }

        public bool IsDisableMoveBorders {
            get { return isDisableMoveBorders; }
            set { isDisableMoveBorders = value; }
        }
    }

    /// <summary>
    /// Класс зон движения
    /// </summary>
    public class MDZone
    {
        /// <summary>
        /// map Битовая карта зоны слежения                 
        /// </summary>
        protected byte[,] map;
        /// <summary>
        /// These are cached from the map dimensions by the Map setter, so they are valid only while
        /// the map is set through that property.
        /// </summary>
        protected int mapWidth, mapHeight;

        /// <summary>
        /// Минимальная высота объекта, детектируемого в зоне слежения
        /// </summary>
        protected float minObjHeight;

        /// <summary>
        /// Минимальная ширина объекта, детектируемого в зоне слежения
        /// </summary>
        protected float minObjWidth;

        /// <summary>
        /// Уровень шума зоны слежения
        /// </summary>
        protected float noiseLevel;

        /// <summary>
        /// Битовая карта, в которой единицами отмечены точки пикселей в зоне слежения
        /// </summary>
        public byte[,] pixelMap;
        private int pixelMapWidth;
        private int pixelMapHeight;

        /// <summary>
        ///  Битовая карта зоны движения, 1 - пиксел в битовой карте относится к зоне слежения
        /// </summary>
        public byte[,] Map {
            get {
                return this.map;
            }
            set {
                this.map = value;
                // The map is indexed [row, column]: dimension 1 is the width and dimension 0 is
                // the height. Setting null throws.
                mapWidth = map.GetLength(1);
                mapHeight = map.GetLength(0);
            }
        }

        /// <summary>
        /// Ширина битовой карты зоны
        /// </summary>
        public int MapWidth {
            get {
                return this.mapWidth;
            }
        }

        /// <summary>
        /// Высота битовой карты зоны
        /// </summary>
        public int MapHeight {
            get {
                return this.mapHeight;
            }
        }


        /// <summary>
        /// Минимальная ширина объекта, детектируемого в зоне слежения
        /// </summary>
        public float MinObjWidth {
            get {
                return minObjWidth;
            }
            set {
                minObjWidth = value;
                // Values are clamped to the range 0 to 1. For example, 1.4 becomes 1 and -0.2
                // becomes 0, so the minimum size is a fraction of the frame.
                if (minObjWidth > 1)
                    minObjWidth = 1;
                if (minObjWidth < 0)
                    minObjWidth = 0;
            }
        }

        /// <summary>
        /// Минимальная высота объекта, детектируемого в зоне слежения
        /// </summary>
        public float MinObjHeight {
            get {
                return minObjHeight;
            }
            set {
                // Clamped to 0..1, the same as the width.
                minObjHeight = value;
                if (minObjHeight > 1)
                    minObjHeight = 1;
                if (minObjHeight < 0)
                    minObjHeight = 0;
            }
        }

        /// <summary>
        /// Уровень шума зоны детектирования
        /// </summary>
        public float NoiseLevel {
            get {
                return noiseLevel;
            }
            set {
                // Clamped to 0..1; the default zone uses 0.3.
                noiseLevel = value;
                if (noiseLevel > 1)
                    noiseLevel = 1;
                if (noiseLevel < 0)
                    noiseLevel = 0;
            }
        }

        /// <summary>
        /// Guid зоны
        /// </summary>
        public Guid ZoneId {
            get;
            private set;
        }

        /// <summary>
        /// Создает объект зоны по умолчанию
        /// </summary>
        public MDZone() {
            // The map must be set before the parameters because the zone covers the full frame
            // until a real map is assigned.
            SetMapToFullFrame();
            SetStandartParameters();
            ZoneId = Guid.NewGuid();
        }

        /// <summary>
        /// Создает объект зоны со следующими параметрами
        /// </summary>
        /// <param name="noiseLevel">Уровень шума детектирования</param>
        /// <param name="minObjWidth">Минимальная ширина объекта при детектировании</param>
        /// <param name="minObjHeight">Минимальная высота объекта при детектировании</param>
        public MDZone(float noiseLevel, float minObjWidth, float minObjHeight) {
            // The setters are used here so that each value is clamped to 0..1.
            SetMapToFullFrame();
            NoiseLevel = noiseLevel;
            MinObjWidth = minObjWidth;
            MinObjHeight = minObjHeight;
            ZoneId = Guid.NewGuid();
        }

        /// <summary>
        /// Создает объект зоны со следующими параметрами
        /// </summary>
        /// <param name="map">Битовая карта зоны детектирования</param>
        /// <param name="noiseLevel">Уровень шума детектирования</param>
        /// <param name="minObjWidth">Минимальная ширина объекта при детектировании</param>
        /// <param name="minObjHeight">Минимальная высота объекта при детектировании</param>
        /// <param name="zoneId">Guid зоны детектирования</param>
        public MDZone(byte[,] map, float noiseLevel, float minObjWidth, float minObjHeight, Guid zoneId) {
            // The map goes through the Map setter so that MapWidth and MapHeight are taken from
            // its dimensions; a null map throws.
            Map = map;
            NoiseLevel = noiseLevel;
            MinObjWidth = minObjWidth;
            MinObjHeight = minObjHeight;
            ZoneId = zoneId;
        }

        /// <summary>
        /// Метод, производящий очистку битовой карты
        /// </summary>
        public void ClearMap() {
            // Sets every cell to 0, so no part of the frame belongs to the zone.
            for (int y = 0; y < mapHeight; y++)
                for (int x = 0; x < mapWidth; x++)
                    map[y, x] = 0;
        }

        /// <summary>
        /// Метод, производящий заполнение битовой карты
        /// </summary>
        public unsafe void FillMap() {
            // A 2D array is stored row by row in one block, so a single pointer walk over height
            // times width cells fills it all. The map must have at least one cell, or taking
            // &map[0, 0] throws.
            fixed (byte* pm = &map[0, 0]) {
                byte* m = pm;
                for (int i = mapHeight * mapWidth; i > 0; i--) {
                    *m = 1;
                    m++;
                }
            }
        }

        /// <summary>
        /// Устанавливает стандартные значения параметров зоны
        /// </summary>
        private void SetStandartParameters() {
            minObjWidth = 0;
            minObjHeight = 0;
            noiseLevel = 0.3f;
        }

        /// <summary>
        /// Устанавливает битовую карту на весь кадр
        /// </summary>
        private void SetMapToFullFrame() {
            // A 1x1 map set to 1 covers the whole frame, because InitPixelMap stretches each cell
            // over its share of the frame.
            Map = new byte[1, 1];
            FillMap();
        }

        /// <summary>
        /// Генерирует карту кодирующую отдельные пиксели, в зоне слежения
        /// </summary>
        public unsafe void InitPixelMap(int pixelsWidth, int pixelsHeight) {
            // The pixel map is rebuilt only when the requested size differs from the previous
            // call. The first call with 0x0 leaves pixelMap null.
            if (pixelsWidth != pixelMapWidth || pixelsHeight != pixelMapHeight) {
                pixelMap = new byte[pixelsHeight, pixelsWidth];
                pixelMapWidth = pixelsWidth;
                pixelMapHeight = pixelsHeight;

                fixed (byte* u = &map[0, 0], v = &pixelMap[0, 0]) {
                    byte* m = u;
                    for (int y = 0; y < this.mapHeight; y++) {
                        for (int x = 0; x < this.mapWidth; x++) {
                            if (*m == 1) {
                                // Each map cell is stretched over a rectangle of pixels, with the
                                // start rounded down and the end rounded up. With a map 2 wide and
                                // 5 pixels: cell 0 covers x 0..2 and cell 1 covers x 2..4, so
                                // neighbouring cells share column 2 and no pixel is left out.
                                int minImgX = (int)Math.Floor((double)pixelMapWidth * x / mapWidth),
                                    maxImgX = (int)Math.Ceiling((double)pixelMapWidth * (x + 1) / mapWidth),
                                    minImgY = (int)Math.Floor((double)pixelMapHeight * y / mapHeight),
                                    maxImgY = (int)Math.Ceiling((double)pixelMapHeight * (y + 1) / mapHeight);

                                for (int my = minImgY; my < maxImgY; my++) {
                                    // w points to the start of pixel row my; the new array starts
                                    // at all zeros, so only pixels inside zone cells get set to 1.
                                    byte* w = v + my * pixelMapWidth;
                                    for (int mx = minImgX; mx < maxImgX; mx++) {
                                        w[mx] = 1;
                                    }
                                }
                            }
                            // Moves through the map in the same row-by-row order as the loops.
                            m++;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    ///  Класс, содержащий результаты работы детектора движения
    /// </summary>
    public class MotionMap
    {
        /// <summary>
        /// Карта цветов
        /// </summary>
        public byte[] ColorMap;

        /// <summary>
        /// Карта, в которой элемент отображает номер объекта, которому принадлежит пиксел. 
        /// </summary>
        public short[,] motionObjectMap;

        /// <summary>
        /// Объекты, обнаруженные на карте motionObjectMap
        /// </summary>
        public List<MotionObject> motionObjects;
        private readonly int _width;
        private readonly int _height;

        /// <summary>
        /// Свойство содержит Источник карты с отметками движения
        /// </summary>
        public MotionMapSource Source { get; set; }

        /// <summary>
        /// Количество объектов со сделанными отметками движения
        /// </summary>
        public Int32 MotionObjectsCount {
            get { return motionObjects.Count; }
        }

        /// <summary>
        /// Ширина карты отметок движения
        /// </summary>
        public int Width {
            get { return _width; }
        }

        /// <summary>
        /// Высота карты отметок движения
        /// </summary>
        public int Height {
            get { return _height; }
        }

        /// <summary>
        /// Существует ли в данной карте хоть какой-то объект движения
        /// </summary>
        public bool MotionExists {
            get { return motionObjects.Count > 0;}
        }

        /// <summary>
        /// The array is kept by reference, not copied. Height comes from dimension 0 and width from
        /// dimension 1.
        /// </summary>
        public MotionMap(short[,] map, List<MotionObject> motionObjects) {
            motionObjectMap = map;
            _height = map.GetLength(0);
            _width = map.GetLength(1);
            this.motionObjects = motionObjects;
        }

        public MotionMap(MotionMap mMap) {
            // Copying null gives a map with zero size and null lists, not an exception.
            if (mMap == null)
                return;
            _width = mMap._width;
            _height = mMap._height;
            Source = mMap.Source;
            Int32 objCount = mMap.MotionObjectsCount;
            motionObjects = new List<MotionObject>(objCount);
            motionObjectMap = new short[_height, _width];
            // BlockCopy counts bytes: 2 per short. A 320x240 map copies 153600 bytes.
            Buffer.BlockCopy(mMap.motionObjectMap, 0, motionObjectMap, 0, _width * _height * 2 /*sizeof(Int16)*/);

            List<MotionObject> moObjs = mMap.motionObjects;

            for (int i = 0; i < objCount; i++) {
                // Each object is copied in depth, so changes to the copy do not affect the source
                // map.
                motionObjects.Add(new MotionObject(moObjs[i]));
            }
        }

    }


    /// <summary>
    /// Описывает один Объект Движения (ОД)
    /// </summary>
    public class MotionObject
    {
        /// <summary>
        /// Идентификатор объекта
        /// </summary>
        public readonly Guid id = Guid.NewGuid();

        /// <summary>
        /// Координаты X точек ОД
        /// </summary>
        public Int16[] motionX;

        /// <summary>
        /// Координаты Y точек ОД
        /// </summary>
        public Int16[] motionY;

        /// <summary>
        /// Дополнительная информация об объекте. Может добавляться аналитиком
        /// </summary>
        public String Info = String.Empty;

        private Int16 mapWidth;
        private Int16 mapHeight;
        private Int16 minX, maxX, minY, maxY;

        /// <summary>
        /// Ширина карты, на которой размещен данный объект
        /// </summary>
        public Int16 MapWidth {
            get { return this.mapWidth; }
        }

        /// <summary>
        /// Высота карты, на которой размещен данный объект
        /// </summary>
        public Int16 MapHeight {
            get { return this.mapHeight; }
        }

        /// <summary>
        /// Координата Х верхнего левого угла охватывающего ОД прямоугольника
        /// </summary>
        public Int16 MinX {
            get { return minX; }
        }

        /// <summary>
        /// Координата Х нижнего правого угла охватывающего ОД прямоугольника
        /// </summary>
        public Int16 MaxX {
            get { return maxX; }
        }

        /// <summary>
        /// Координата Y верхнего левого угла охватывающего ОД прямоугольника
        /// </summary>
        public Int16 MinY {
            get { return minY; }
        }

        /// <summary>
        /// Координата Y нижнего правого угла охватывающего ОД прямоугольника
        /// </summary>
        public Int16 MaxY {
            get { return maxY; }
        }

        /// <summary>
        /// Ширина ОД в пикселях
        /// </summary>
        public Int16 ObjectWidth {
            // Both bounds are inclusive: with minX 3 and maxX 7 the width is 5.
            get { return (Int16)(maxX - minX + 1); }
        }

        /// <summary>
        /// Высота ОД в пикселях
        /// </summary>
        public Int16 ObjectHeight {
            get { return (Int16)(maxY - minY + 1); }
        }

        /// <summary>
        /// Количество пикселей ОД
        /// </summary>
        public Int32 ObjectPixelsCount {
            // Counts points, including any duplicates added by AddMotionPixels.
            get { return motionX.Length; }
        }

        /// <summary>
        /// Описание объекта
        /// </summary>
        public IMotionObjectDescription ObjectDescription { get; set; }

        /// <summary>
        /// Ответ - ObjectDescription.Response, если описание есть, или пустой прямоугольник, если его нет
        /// </summary>
        public System.Windows.Rect Response {
            get {
                return ObjectDescription == null ? System.Windows.Rect.Empty : ObjectDescription.Response;
            }
        }

        /// <summary>
        /// Конструктор ОД на основании массивов координат точек.
        /// <param name="motionPixelsX">Координаты X точек ОД</param>
        /// <param name="motionPixelsY">Координаты Y точек ОД</param>
        /// <param name="mapWidth">Ширина карты, на которой размещен данный объект</param>
        /// <param name="mapHeight">Высота карты, на которой размещен данный объект</param>
        /// </summary>
        public MotionObject(Int16[] motionPixelsX, Int16[] motionPixelsY, Int16 mapWidth, Int16 mapHeight) {
            // The X and Y arrays are matched by index, so their lengths must be equal. An empty
            // object is rejected so that element 0 can seed the bounds.
            if (motionPixelsX.Length != motionPixelsY.Length) {
                throw new Exception("X and Y Blocks Arrays have a different Lengths when creating MotionObject object");
            }
            if (motionPixelsX.Length < 1) {
                throw new Exception("Blocks Arrays have a zero Lengths when creating MotionObject object");
            }

            this.mapWidth = mapWidth;
            this.mapHeight = mapHeight;
            // The arrays are kept by reference; changing them later does not update the bounds.
            this.motionX = motionPixelsX;
            this.motionY = motionPixelsY;
            // The bounds start from the first point, and the loop then begins at index 1.
            minX = maxX = motionPixelsX[0];
            minY = maxY = motionPixelsY[0];

            var count = motionPixelsX.Length;
            for (int i = 1; i < count; i++) {
                if (motionPixelsX[i] > maxX) {
                    maxX = motionPixelsX[i];
                }
                if (motionPixelsX[i] < minX) {
                    minX = motionPixelsX[i];
                }
                if (motionPixelsY[i] > maxY) {
                    maxY = motionPixelsY[i];
                }
                if (motionPixelsY[i] < minY) {
                    minY = motionPixelsY[i];
                }
            }

        }

        public MotionObject(MotionObject mo) {
            mapWidth = mo.mapWidth;
            mapHeight = mo.mapHeight;
            minX = mo.minX;
            maxX = mo.maxX;
            minY = mo.minY;
            maxY = mo.maxY;
            // The coordinate arrays are cloned, but the id is kept, so the copy is still the same
            // object.
            this.motionX = (Int16[])mo.motionX.Clone();
            this.motionY = (Int16[])mo.motionY.Clone();
            id = mo.id;

            if (mo.ObjectDescription != null)
                ObjectDescription = mo.ObjectDescription.Clone();
        }

        /// <summary>
        /// Дополнение объекта новыми координатами
        /// </summary>
        /// <param name="addMotionPixelsX">Новые координаты X точек ОД</param>
        /// <param name="addMotionPixelsY">Новые координаты Y точек ОД</param>
        public void AddMotionPixels(Int16[] addMotionPixelsX, Int16[] addMotionPixelsY) {
            // The Y array is assumed to be the same length as the X array; it is resized to the
            // X-based count.
            int oCount = motionX.Length;
            int newCount = oCount + addMotionPixelsX.Length;
            Array.Resize(ref motionX, newCount);
            Array.Resize(ref motionY, newCount);

            // BlockCopy offsets are in bytes, so the element counts are multiplied by
            // sizeof(Int16).
            Buffer.BlockCopy(addMotionPixelsX, 0, motionX, oCount * sizeof(Int16), addMotionPixelsX.Length * sizeof(Int16));
            Buffer.BlockCopy(addMotionPixelsY, 0, motionY, oCount * sizeof(Int16), addMotionPixelsY.Length * sizeof(Int16));

            // Only the new points are checked; the existing bounds already cover the old ones.
            for (int i = oCount; i < newCount; i++) {
                if (motionX[i] < minX) {
                    minX = motionX[i];
                }
                if (motionX[i] > maxX) {
                    maxX = motionX[i];
                }
                if (motionY[i] < minY) {
                    minY = motionY[i];
                }
                if (motionY[i] > maxY) {
                    maxY = motionY[i];
                }
            }
        }

        /// <summary>
        /// Проверяет, имеется ли данная точка в объекте
        /// </summary>
        /// <param name="x">Координата X точки</param>
        /// <param name="y">Координата Y точки</param>
        public Boolean HasMotionPixel(Int16 x, Int16 y) {
            // A linear search, with cost growing with the number of points.
            for (int i = 0; i < ObjectPixelsCount; i++) {
                if (motionX[i] == x && motionY[i] == y)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Возвращает прямоугольник (в пикселях), охватывающий объект
        /// </summary>
        public System.Windows.Rect GetRect() {
            // Width and height are +1 because the maximum bounds are inclusive pixels.
            return new System.Windows.Rect(MinX, MinY, MaxX - MinX + 1, MaxY - MinY + 1);
        }

        /// <summary>
        /// Возвращает прямоугольник, охватывающий объект. Расчет ведется в долях от размера карты объектов (mapWidth и mapHeight)
        /// </summary>
        public System.Windows.Rect GetRelativeResponse() {
            System.Windows.Rect resp = Response;
            if (!resp.IsEmpty) {
                // The Response rectangle is in map units and is divided by the map size to give
                // fractions.
                return new System.Windows.Rect(resp.Left / mapWidth, resp.Top / mapHeight, resp.Width / mapWidth, resp.Height / mapHeight);
            }
            // For example, minX 10 and maxX 29 on a map 100 wide give left 0.1 and width 0.2.
            return new System.Windows.Rect((double)MinX / mapWidth, (double)MinY / mapHeight, (double)(MaxX - MinX + 1) / mapWidth, (double)(MaxY - MinY + 1) / mapHeight);
        }

        /// <summary>
        /// Расширяет охватывающий прямоугольник объекта на долю <paramref name="ratio"/> его размеров в каждую сторону в пределах карты
        /// </summary>
        public void ExtendMotionObject(double ratio) {
            // Only the bounding box changes; the point arrays stay as they are, so later bounds no
            // longer match the points exactly.
            int objectWidth = maxX - minX + 1;
            int objectHeight = maxY - minY + 1;

            // The integer cast truncates: width 25 with ratio 0.1 extends the box by 2 on each
            // side, then it is clamped to the map edges.
            minX = (Int16)Math.Max(0, minX - (int)(objectWidth * ratio));
            minY = (Int16)Math.Max(0, minY - (int)(objectHeight * ratio));
            maxX = (Int16)Math.Min(mapWidth - 1, maxX + (int)(objectWidth * ratio));
            maxY = (Int16)Math.Min(mapHeight - 1, maxY + (int)(objectHeight * ratio));
        }
    }
}
