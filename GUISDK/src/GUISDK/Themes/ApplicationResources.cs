using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GUISDK.Themes;

namespace GUISDK
{
    /// <summary>The client toolkit's resources in a program.</summary>
    public static class SdkGui
    {
        /// <summary>The program's maker of the toolkit's elements, set by the program at its start.</summary>
        public static ISdkGuiFabric SdkGuiFabric { get; set; }

        /// <summary>Makes the toolkit's control styles the program's own (the implicit styles of its text boxes, lists, menus).</summary>
        public static void InitializeStandartResources()
        {
            var resources = Application.Current.Resources;
            resources[typeof(TextBox)] = StyleDictionary.TextBoxStyle;
            resources[typeof(ComboBox)] = StyleDictionary.ComboboxStyle;
            resources[typeof(CheckBox)] = StyleDictionary.CheckBoxStyleForConfigurator;
            resources[typeof(ContextMenu)] = StyleDictionary.LightContextMenuStyle;
        }
    }

    /// <summary>What makes the toolkit's elements in a program (the program registers it on its host).</summary>
    public interface ISdkGuiFabric
    {
    }

    /// <summary>The toolkit's own elements: the program makes them as they are.</summary>
    public class SdkGuiFabric : ISdkGuiFabric
    {
    }

    /// <summary>The standard theme: the palette's brushes as the program's resources, by name.</summary>
    public static class StandardThemeGenerator
    {
        public static void GenerateTheme()
        {
            var resources = Application.Current.Resources;
            foreach (var field in typeof(StyleDictionary).GetFields(BindingFlags.Public | BindingFlags.Static))
            {
                if (typeof(System.Windows.Media.Brush).IsAssignableFrom(field.FieldType))
                    resources[field.Name] = field.GetValue(null);
            }
        }
    }
}

namespace Gardalor.GUI.Themes
{
    /// <summary>The toolkit's window and text templates.</summary>
    public static class GuiSdkStyleDictionary
    {
        public static void ApplyTemplates(Application application)
        {
            application.Resources[typeof(Window)] = StyleDictionary.WindowStyle;
            application.Resources[typeof(TextBlock)] = StyleDictionary.MainTextBlockStyle;
        }
    }
}

namespace Gardalor.GUI
{
    /// <summary>
    /// WPF's touch-screen support (its stylus input thread) stalls some windows on machines with touch screens; the
    /// client turns it off at its start, by having WPF drop each tablet device as if it had been removed.
    /// </summary>
    public static class SensorScreenHelper
    {
        public static void FixWpfTabletSupportProblems()
        {
            try
            {
                var devices = Tablet.TabletDevices;
                if (devices.Count == 0)
                    return;
                var inputManager = InputManager.Current;
                object stylusLogic = typeof(InputManager).GetProperty("StylusLogic", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(inputManager, null);
                if (stylusLogic == null)
                    return;
                MethodInfo onTabletRemoved = stylusLogic.GetType().GetMethod("OnTabletRemoved", BindingFlags.Instance | BindingFlags.NonPublic);
                while (devices.Count > 0 && onTabletRemoved != null)
                    onTabletRemoved.Invoke(stylusLogic, new object[] { (uint)0 });
            }
            catch (Exception)
            {
                // The WPF of this machine keeps its stylus input: the program runs with it.
            }
        }
    }
}
