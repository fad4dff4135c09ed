/*
 * Edits a scheduled task's name and description: Initialize copies them from the task into two
 * text boxes, Apply copies the box text back, and Next is enabled only while the name is
 * non-empty, rechecked on every name change.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;
using Gardalor.Schedule;
using Gardalor.Config;
using Gardalor.Action_;


namespace Configurator
{
    public partial class ScheduleWizardTaskPage : UserControl, IScheduleWizardPage
    {
        private ScheduleWizard parentWizard = null;

        public ScheduleWizardTaskPage()
        {
            InitializeComponent();
        }

        public void Initialize(ScheduleWizard parent, SecChannel chDef, IActionHost actionHost, ScheduledTask initTask)
        {
            // Assigned before the text boxes are filled, since setting their Text can raise
            // TextChanged, which calls CheckSettings.
            parentWizard = parent;

            taskNameBox.Text = initTask.TaskName;
            taskDescBox.Text = initTask.TaskDescription;
            CheckSettings();
        }

        public void Apply(ref ScheduledTask outTask)
        {
            outTask.TaskName = taskNameBox.Text;
            outTask.TaskDescription = taskDescBox.Text;
        }


        private void CheckSettings()
        {
            parentWizard.CanGoNextPage = (!String.IsNullOrEmpty(taskNameBox.Text));
        }

        private void taskNameBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            CheckSettings();
        }

        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Focuses the name box only when the page becomes visible, not when it is hidden.
            if ((bool)e.NewValue)
                taskNameBox.Focus();
        }
    }
}
