/*
 * Modal dialog that asks for plan dimensions and starts with the image editor's canvas size. On OK
 * it can clear the current plan and recreate the image at the entered size. The window binds to
 * itself, so the clamping property setters raise PropertyChanged to refresh the fields. Enter and
 * the OK button share one handler, and both mark the plan as needing to be saved before the window
 * closes.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using Gardalor.GUI;
using PlansImageEditor = Configurator.TabPlans.PlansImageEditor;

namespace Configurator.Plans
{
    /// <summary>
    /// Окно ввода размеров поля для размещения объектов
    /// </summary>
    public partial class PlansSizeWindow : Window, INotifyPropertyChanged
    {
        public static int MaxWPlanWidth = 3000;
        public static int MaxPlanHeight = 2000;

        private int _planWidth;
        private int _planHeight;

        /// <summary>
        /// Values above MaxWPlanWidth are cut to it, e.g. 3500 becomes 3000. Smaller values are
        /// stored as given, and no event fires when the value is unchanged.
        /// </summary>
        public int PlanWidth
        {
            get { return _planWidth; }
            set
            {
                if (value > MaxWPlanWidth)
                    value = MaxWPlanWidth;
                if (value == _planWidth) return;
                
                _planWidth = value;
                OnPropertyChanged(nameof(PlanWidth));
            }
        }

        /// <summary>
        /// Same rule as PlanWidth, checked against MaxPlanHeight, so 2400 becomes 2000.
        /// </summary>
        public int PlanHeight
        {
            get { return _planHeight; }
            set
            {
                if (value > MaxPlanHeight)
                    value = MaxPlanHeight;
                if (value == _planHeight) return;
                
                _planHeight = value;
                OnPropertyChanged(nameof(PlanHeight));
            }
        }


        private readonly PlansImageEditor _plansImageEditor;
        private readonly PlansEditor _plansEditor;
        private readonly Guid _curentPlanCurentPlanId;

        private readonly bool _clearPlan;

        public event PropertyChangedEventHandler PropertyChanged;

        public PlansSizeWindow()
        {
            InitializeComponent();
        }

        /// <param name="clearPlan">очищать или нет существующий план перед установкой размеров. 
        /// Если причина вывода окна в том, что было запрещено/стало невозможно добавлять элементы (нет прав) - то удалять ничего не надо</param>
        public PlansSizeWindow(PlansImageEditor planImageEditor, PlansEditor plansEditor, Guid curentPlanId, bool clearPlan = true)
            : this()
        {
            _plansImageEditor = planImageEditor;
            _plansEditor = plansEditor;

            _curentPlanCurentPlanId = curentPlanId;
            _clearPlan = clearPlan;

            // The cast truncates the canvas sizes, which are doubles, e.g. 812.7 becomes 812, and
            // the setters then clamp them. DataContext is set only afterwards, so these
            // assignments raise PropertyChanged before any binding listens.
            PlanHeight = (int)planImageEditor.DrawingCanvas.ActualHeight;
            PlanWidth = (int)planImageEditor.DrawingCanvas.ActualWidth;

            DataContext = this;
            ResizeMode = ResizeMode.NoResize;
        }

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                ButtonOk_Click(sender, e);
            }
        }

        private void ButtonOk_Click(object sender, RoutedEventArgs routedEventArgs)
        {
            // With clearPlan false, the plan and image keep their content and only the save flag
            // is set.
            if (_clearPlan)
            {
                _plansEditor.ClearPlan_New(_curentPlanCurentPlanId);
                _plansImageEditor.CreateNew(PlanWidth, PlanHeight);
            }

            _plansImageEditor.NeedToSavePlan = true;

            Close();
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
