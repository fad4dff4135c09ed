using System;
using System.Windows;

namespace GUISDK.GuiEngine
{
    /// <summary>Names the view that shows a view model; the window presenter creates it.</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    public class ViewAttribute : Attribute
    {
        public ViewAttribute(Type viewType)
        {
            ViewType = viewType;
        }

        public Type ViewType { get; }

        /// <summary>The view model's view in the "ultra" layout, when it has one of its own.</summary>
        public Type UltraViewType { get; set; }

        /// <summary>The view named on the view model's class, bound to the view model; null when it names none.</summary>
        public static FrameworkElement CreateView(object viewModel)
        {
            var attribute = (ViewAttribute)GetCustomAttribute(viewModel.GetType(), typeof(ViewAttribute));
            if (attribute == null)
                return null;
            var view = (FrameworkElement)Activator.CreateInstance(attribute.ViewType);
            view.DataContext = viewModel;
            return view;
        }
    }
}
