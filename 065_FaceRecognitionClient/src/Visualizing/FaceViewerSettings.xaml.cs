/*
 * Backs a settings view. The constructor copies values from a FaceVisualizerParams into dependency
 * properties the markup binds to, and the Save and Exit commands both close the hosting
 * McStyledWindow. Only Save raises SettingsSaved first, so a listener can read the edited
 * properties before the window closes.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using Gardalor.GUI;
using GUISDK.Controls;
using GUISDK.Helpers;

namespace FaceRecognition.Client.Visualizing
{
    /// <inheritdoc />
    /// <summary>
    /// Interaction logic for FaceViewerSettings.xaml
    /// </summary>
    internal partial class FaceViewerSettings
    {
        /// <summary>
        /// Registered as dependency properties with this type as owner, so bindings in the markup
        /// can read and write each setting. The bool ones default to false.
        /// </summary>
        public static readonly DependencyProperty OnlyIdentifiedFacesProperty = DependencyProperty.Register(
            "OnlyIdentifiedFaces", typeof(bool), typeof(FaceViewerSettings), new PropertyMetadata(false));

        public bool OnlyIdentifiedFaces
        {
            get { return (bool) GetValue(OnlyIdentifiedFacesProperty); }
            set { SetValue(OnlyIdentifiedFacesProperty, value); }
        }

        public static readonly DependencyProperty ShowMainInfoProperty = DependencyProperty.Register(
            "ShowMainInfo", typeof(bool), typeof(FaceViewerSettings), new PropertyMetadata(false));

        public bool ShowMainInfo
        {
            get { return (bool) GetValue(ShowMainInfoProperty); }
            set { SetValue(ShowMainInfoProperty, value); }
        }

        public static readonly DependencyProperty IsAutoSelectNewRecordProperty = DependencyProperty.Register(
            "IsAutoSelectNewRecord", typeof(bool), typeof(FaceViewerSettings), new PropertyMetadata(false));

        public bool IsAutoSelectNewRecord
        {
            get { return (bool) GetValue(IsAutoSelectNewRecordProperty); }
            set { SetValue(IsAutoSelectNewRecordProperty, value); }
        }

        public static readonly DependencyProperty ExitCommandProperty = DependencyProperty.Register(
            "ExitCommand", typeof(ICommand), typeof(FaceViewerSettings), new PropertyMetadata(null));

        public ICommand ExitCommand
        {
            get { return (ICommand) GetValue(ExitCommandProperty); }
            set { SetValue(ExitCommandProperty, value); }
        }

        public static readonly DependencyProperty SaveCommandProperty = DependencyProperty.Register(
            "SaveCommand", typeof(ICommand), typeof(FaceViewerSettings), new PropertyMetadata(null));

        public ICommand SaveCommand
        {
            get { return (ICommand) GetValue(SaveCommandProperty); }
            set { SetValue(SaveCommandProperty, value); }
        }

        public static readonly DependencyProperty TypesProperty = DependencyProperty.Register(
            "Types", typeof(ObservableCollection<FacePanelAdditionalInfoTypes>), typeof(FaceViewerSettings),
            new PropertyMetadata(null));

        public ObservableCollection<FacePanelAdditionalInfoTypes> Types
        {
            get { return (ObservableCollection<FacePanelAdditionalInfoTypes>) GetValue(TypesProperty); }
            set { SetValue(TypesProperty, value); }
        }

        /// <summary>
        /// Defaults to OwnerInfo until the constructor assigns the value from the params.
        /// </summary>
        public static readonly DependencyProperty SelectedItemTypesProperty = DependencyProperty.Register(
            "SelectedItemTypes", typeof(FacePanelAdditionalInfoTypes), typeof(FaceViewerSettings),
            new PropertyMetadata(FacePanelAdditionalInfoTypes.OwnerInfo));

        public FacePanelAdditionalInfoTypes SelectedItemTypes
        {
            get { return (FacePanelAdditionalInfoTypes) GetValue(SelectedItemTypesProperty); }
            set { SetValue(SelectedItemTypesProperty, value); }
        }

        public event Action SettingsSaved;

        /// <summary>
        /// InitializeComponent runs first so the view exists before any property is set.
        /// Auto-select is stored as the inverse of DisableAutoSelectNewRecord, and ShowMainInfo is
        /// true for any view mode other than ShowNone.
        /// </summary>
        public FaceViewerSettings(FaceVisualizerParams faceVisualizerParams)
        {
            InitializeComponent();

            IsAutoSelectNewRecord = !faceVisualizerParams.DisableAutoSelectNewRecord;
            OnlyIdentifiedFaces = faceVisualizerParams.OnlyIdentifiedFaces;
            ShowMainInfo = faceVisualizerParams.ViewMode != FacePanelViewModes.ShowNone;
            SelectedItemTypes = faceVisualizerParams.FacePanelAdditionalInfoType;

            SaveCommand = new RelayCommand(Save);
            ExitCommand = new RelayCommand(Exit);

            // The four info types offered for selection, in display order.
            Types = new ObservableCollection<FacePanelAdditionalInfoTypes>
            {
                FacePanelAdditionalInfoTypes.AllInfo,
                FacePanelAdditionalInfoTypes.OwnerInfo,
                FacePanelAdditionalInfoTypes.TimeInfo,
                FacePanelAdditionalInfoTypes.OnlyFace
            };
        }

        private void Exit(object o)
        {
            // Closes the enclosing McStyledWindow if there is one, without raising SettingsSaved,
            // so edits are not reported.
            AncestorHelper.FindAncestor<McStyledWindow>(this)?.Close();
        }

        private void Save(object o)
        {
            // Raised before closing, so listeners act on the edited values while the view is still
            // open.
            SettingsSaved?.Invoke();
            AncestorHelper.FindAncestor<McStyledWindow>(this)?.Close();
        }
    }
}
