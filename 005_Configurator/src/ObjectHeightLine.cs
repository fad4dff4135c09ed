using System;
using System.Linq;

using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Input;
using System.Windows.Controls;
using System.IO;
using Configurator.TabCameras.TabAnalyze.Perspective;


namespace Configurator
{
  /// <summary>
  /// Форма, моделирующая высоту объекта
  /// </summary>
  public class ObjectHeightLine: Shape
  {
    /// <summary>
    /// Tells which drag action is running. It is set on mouse down and reset by StopDragging.
    /// </summary>
    private DragMode _selectState; 

    public const double BorderLineWidth = 1.0; // толщина внешней рамки (пунктирной линии)
    const double MainLineWidth = 4; // толщина основной линии-скелетона (сплошной) - высота объекта
    const double DimensionLineLength = 12; // длина маркера высоты объекта, в его центре выводится значение высоты объекта
    const double ExternalLength = 4; // длина внешней линии на маркере
    const double MinH = 8; // минимальная климая высота объекта

    Rect _enabledArea; // область, в пределах которой должен располагаться объект

    double _x; // положение объекта по x
    double _y; // положение объекта по y
    double _h; // высота объекта
    public double X {get { return _x;}}
    public double Y { get { return _y; } }
    public double H { get { return _h; } }
    /// <summary>
    /// The _old values hold the state at the start of the drag. Moves are worked out from them plus
    /// the cursor offset, so errors do not add up from one event to the next.
    /// </summary>
    double _oldX;// положение объекта по x (используется при позиционировании объекта с помошьб drag & drop)
    double _oldY; // положение объекта по y (__--//__)
    double _oldH; // высота объекта (его координата на вертикальной оси y в настоящих единицах, которые определяются по перобразованию, 
    // которое определил пользователь) (__--//__)

    Point _startDragPosition; // стартовая точка позиционирования (начало drag & drop)

    StreamGeometry _humanVectorImage = GUISDK.Helpers.BitmapImageUtils.GetStreamGeomFromFile(System.IO.Path.Combine(ConfiguratorVersions.GetCurrentExeDir(), "Resources\\vectorpicts.dat"), "FilledHuman");

    /// <summary>
    /// _y is the top of the figure and _h its height, in the same units as the parent panel.
    /// </summary>
    public ObjectHeightLine(Point startPoint, double h, Rect enabledArea)
    {
      // при захвати курсора мыши Select решает, как будут позиционироваться и рисоваться линии
      this.MouseLeftButtonDown += new MouseButtonEventHandler(Select);
      SetParam(startPoint, h, enabledArea);
    }

    /// <summary>
    /// Инициализация состояния объекта
    /// </summary>
    /// <param name="startPoint">положение объекта</param>
    /// <param name="h">высота объекта</param>
    /// <param name="enabledArea">область, в пределах которой должен располагаться объект</param>
    public void SetParam(Point startPoint, double h, Rect enabledArea)
    {
      _oldX = _x = startPoint.X;
      _oldY = _y = startPoint.Y;
      _oldH = _h = h;
      _enabledArea = enabledArea;
    }

    /// <summary>
    /// Функция, которая захватывает курсор мышки, определяет как будет рисоваться 
    /// линейка (_selectState), а также от какой точки начинается позиционказание линейки в соответствии с относительным положением курсора от
    /// метрологической линейки (_startDragPosition)
    /// </summary>
    /// <param name="sender">Техническая информация о посылающем сообщения объекте</param>
    /// <param name="e">техническая информация о событии</param>
    private void Select(object sender, MouseButtonEventArgs e)
    {
      // Hit testing and drag positions are measured against the parent panel. Without a Panel
      // parent, the figure cannot be dragged.
      Panel panel = this.Parent as Panel;
      if (panel == null)
        return;

      // при захвати курсора фиксируем начальная точка
      this._startDragPosition = e.GetPosition(panel);
      // определяем, какие действия будут выполняться при позиционировании: движение или изменение высоты сверху/снизу
      this._selectState = GetSelectState(this._startDragPosition);

      // инициализируем механизм перетаскивания 
      var dataObject = this;
      // The effect only tells a move from a resize to the drop target. The drag data is this shape
      // itself.
      DragDropEffects effects = _selectState == DragMode.Move ? DragDropEffects.Move : DragDropEffects.Link;
      DragDrop.DoDragDrop(this, dataObject, effects);
    }

    /// <summary>
    /// Uses the cursor's place within the height. The top quarter resizes from the top, the bottom
    /// quarter resizes from the bottom, and the middle moves the figure. For example, with y=100
    /// and h=80, a click at y=110 gives 0.125, so it resizes from the top.
    /// </summary>
    private DragMode GetSelectState(Point selectAbsPos)
    {
      // _oldH is used here because it matches the height that was on screen when the drag began.
      double c = (selectAbsPos.Y - _y)/_oldH;
      if (c < 0.25)
      {
        return DragMode.ResizeTop;
      }
      else
      {
        if (c > 0.75)
        {
          return DragMode.ResizeBottom;
        }
        else
        {
          return DragMode.Move;
        }
      }
    }

   
    /// <summary>
    /// Saves the result of the drag as the new starting point. Without this, the next drag would
    /// jump back to the old position.
    /// </summary>
    public void StopDragging()
    {
      _oldX = _x;
      _oldY = _y;
      _oldH = _h;

      _selectState = DragMode.None;
    }

    /// <summary>
    /// Функция позиционирования объекта (движение, изменение высоты сверху или снизу)
    /// </summary>
    /// <param name="newPosition"></param>
    public void ChangeCoords(Point newPosition)
    {
      switch (_selectState)
      {
        case DragMode.Move:// перемещение объекта
          double dx = (newPosition.X - _startDragPosition.X);
          double dy = (newPosition.Y - _startDragPosition.Y);

          this._x = this._oldX + dx;
          this._y = this._oldY + dy;
          break;
        case DragMode.ResizeBottom: // изменение высоты снизу
          // Keeps the top fixed. The height never goes below MinH, even when the cursor goes above
          // the top.
          this._h = Math.Max(newPosition.Y - this._y, MinH);
          break;
        case DragMode.ResizeTop: // изменение высоты сверху
          // Keeps the bottom fixed, at _y + _h. Clamping the height means that once the cursor
          // passes the bottom, _y no longer lines up with the bottom.
          this._h = Math.Max(this._y + _h - newPosition.Y, MinH);
          _y = newPosition.Y;
          break;
      }
      // X is checked against the whole width because the figure is centred on _x. Half the figure
      // can therefore stick out past the sides.
      CheckEnableRectangle();
    }

    void CheckEnableRectangle()
    {
      if (_x < _enabledArea.Left)
        _x = _enabledArea.Left;
      if (_x > _enabledArea.Right)
        _x = _enabledArea.Right;
      if (_y < _enabledArea.Top)
        _y = _enabledArea.Top;
      // Keeps the bottom inside the area. This check runs after the Top check, so a figure taller
      // than the area ends up with its top above Top.
      if (_y > _enabledArea.Bottom - _h)
        _y = _enabledArea.Bottom - _h;      
    }

    #region Функции графического интерфейса

    protected override Geometry DefiningGeometry
    {
        get
        {
          StreamGeometry human = _humanVectorImage;
          double hh = human.Bounds.Height;
          // Scales evenly, so the figure keeps its proportions and its height equals _h. For
          // example, a source 200 high with _h=50 gives 0.25.
          double scaleH = _h / hh;
          ScaleTransform scaleTransform = new ScaleTransform(scaleH, scaleH);
          PathGeometry scaledHuman = Geometry.Combine(human, human,  GeometryCombineMode.Union, scaleTransform);
          double l = scaledHuman.Bounds.Left;
          double t = scaledHuman.Bounds.Top;
          double w = scaledHuman.Bounds.Width;
          // Moves the scaled figure so that its horizontal centre is on _x and its top edge is on
          // _y.
          TranslateTransform translateTransform = new TranslateTransform(_x - l - w / 2, _y - t);
          PathGeometry translatedHuman = Geometry.Combine(scaledHuman, scaledHuman, GeometryCombineMode.Union, translateTransform);
          // Freezing lets WPF reuse the geometry without tracking changes. A new one is built
          // every time it is read.
          translatedHuman.Freeze();
          return translatedHuman;
        }
    }

    /// <summary>
    /// Draws a figure shaped like a bracket, DimensionLineLength wide and _h high, centred on _x.
    /// The ExternalLength ticks at the top and bottom mark the ends of the height.
    /// </summary>
    private void InternalDrawLineGeometry(StreamGeometryContext context)
    {
      double x1 = _x - DimensionLineLength / 2.0;
      double y1 = _y;
      Point p1 = new Point(x1, y1);
      x1 += ExternalLength;
      Point p2 = new Point(x1, y1);
      y1 += _h;
      Point p3 = new Point(x1, y1);
      x1 -= ExternalLength;
      Point p4 = new Point(x1, y1);
      x1 += DimensionLineLength;
      Point p5 = new Point(x1, y1);
      x1 -= ExternalLength;
      Point p6 = new Point(x1, y1);
      y1 -= _h;
      Point p7 = new Point(x1, y1);
      x1 += ExternalLength;
      Point p8 = new Point(x1, y1);
      context.BeginFigure(p1, true /* is filled */, true /* is closed */);
      context.LineTo(p2, true /* is stroked */, true /* is smooth join */);
      context.LineTo(p3, true /* is stroked */, true /* is smooth join */);
      context.LineTo(p4, true /* is stroked */, true /* is smooth join */);
      context.LineTo(p5, true /* is stroked */, true /* is smooth join */);
      context.LineTo(p6, true /* is stroked */, true /* is smooth join */);
      context.LineTo(p7, true /* is stroked */, true /* is smooth join */);
      context.LineTo(p8, true /* is stroked */, true /* is smooth join */);
    }

    #endregion
  }
}
