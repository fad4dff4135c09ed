/*
 * Models one PTZ tour: its name, whether and how it resumes after manual camera moves, its presets
 * through a nested preset list editor, and its delete and edit commands. The resume timeout is fed
 * to a ResumeTourTimeoutValidator, whose results are stored and exposed through
 * ResumeTourTimeoutValidatorValidationResult only while resuming after user actions is enabled.
 * Deletion is not done here: DeleteCommand raises DeletePtzTourExecuted with this tour so the
 * owning list can remove it.
 */
using System;
using System.Windows.Input;
using Gardalor.GUI;
using GUISDK;
using GUISDK.Helpers;
using GUISDK.Validators;

namespace Configurator.TabCameras.TabConnection.PtzTours
{
    /// <summary>
    /// VM PTZ-обхода
    /// </summary>
    class PtzTourVm : BaseViewModel
    {
        #region PROPERTIES AND FIELDS - Public

        /// <summary>
        /// Возобновить обход после перемещения камеры вручную
        /// </summary>
        public bool ResumeTourAfterUserActions
        {
            get { return NotifyPropertyGet(() => ResumeTourAfterUserActions); }
            set
            {
                NotifyPropertySet(()=> ResumeTourAfterUserActions, value);
                // Turning resuming off hides any timeout error by publishing Empty. Turning it on
                // again republishes the last result the validator reported, so the error reappears
                // without revalidation.
                ResumeTourTimeoutValidatorValidationResult = value
                                                         ? _lastValidationResult
                                                         : ValidationResult.Empty;
            }
        }

        /// <summary>
        /// Способ возобновления обхода
        /// </summary>
        public ResumeTourFromPosition ResumeTourFromPosition
        {
            get { return NotifyPropertyGet(() => ResumeTourFromPosition); }
            set { NotifyPropertySet(() => ResumeTourFromPosition, value); }
        }

        /// <summary>
        /// Время возобновления обхода (в секундах)
        /// </summary>
        public int? ResumeTourTimeout
        {
            get { return NotifyPropertyGet(() => ResumeTourTimeout); }
            set
            {
                NotifyPropertySet(()=> ResumeTourTimeout, value);
                // Every assignment, including null, is passed to the validator, and the validator
                // treats null as an error.
                _resumeTourTimeoutValidator.UpdateValidationObject(value);
            }
        }

        /// <summary>
        /// Находится ли обход в режиме наастройки
        /// </summary>
        public bool IsInEditMode
        {
            get { return NotifyPropertyGet(() => IsInEditMode); }
            set { NotifyPropertySet(() => IsInEditMode, value); }
        }

        /// <summary>
        /// Результат валидации таймаута возобновления обхода
        /// </summary>
        public ValidationResult ResumeTourTimeoutValidatorValidationResult
        {
            get { return NotifyPropertyGet(() => ResumeTourTimeoutValidatorValidationResult); }
            set { NotifyPropertySet(() => ResumeTourTimeoutValidatorValidationResult, value); }
        }

        #endregion PROPERTIES AND FIELDS - Public

        /// <summary>
        /// Names longer than this are rejected by the TourName setter.
        /// </summary>
        private const int MaxNameLength = 20;

        /// <summary>
        /// Событие удаления PTZ-обхода
        /// </summary>
        public event Action<PtzTourVm> DeletePtzTourExecuted;

        private const bool DefaultResumeTourAfterUserActions = false;
        private const ResumeTourFromPosition DefaultResumeTourPosition = ResumeTourFromPosition.FromPrevious;
        /// <summary>
        /// Also passed to the validator, which puts it in its missing-value message.
        /// </summary>
        private const int DefaultResumeTourTimeout = 30;

        private readonly ResumeTourTimeoutValidator _resumeTourTimeoutValidator;

        /// <summary>
        /// Команда удаления обхода
        /// </summary>
        public ICommand DeleteCommand { get; }

        /// <summary>
        /// Презентер PTZ-презентер редактора предустановок
        /// </summary>
        public PtzPresetsListEditorVm PresetsListEditorVm { get; }

        /// <summary>
        /// Команда изменения настроек обхода
        /// </summary>
        public ICommand EditCommand { get; }

        /// <summary>
        /// Создать экземпляр PTZ-обхода
        /// </summary>
        public PtzTourVm(string tourName)
            : this(tourName,
                   new PtzPresetsListEditorVm(),
                   DefaultResumeTourAfterUserActions,
                   DefaultResumeTourPosition,
                   DefaultResumeTourTimeout)
        {}

        /// <summary>
        /// Holds the latest validator result even while it is hidden, so re-enabling resuming can
        /// show it again; it starts as Empty.
        /// </summary>
        private ValidationResult _lastValidationResult = ValidationResult.Empty;

        /// <summary>
        /// Создать экземпляр PTZ-обхода
        /// </summary>
        public PtzTourVm(string tourName,
                         PtzPresetsListEditorVm ptzPresetsListEditorVm,
                         bool resumeTourAfterUserActions = DefaultResumeTourAfterUserActions,
                         ResumeTourFromPosition resumeTourFromPosition = DefaultResumeTourPosition,
                         int resumeTourTimeout = DefaultResumeTourTimeout)
        {
            // The validator is created and subscribed before ResumeTourTimeout is assigned below,
            // because that setter calls into the validator.
            _resumeTourTimeoutValidator = new ResumeTourTimeoutValidator(DefaultResumeTourTimeout);
            _resumeTourTimeoutValidator.ValidationStatusChanged += OnTourTimeoutValidationStatusChanged;

            TourName = tourName;
            PresetsListEditorVm = ptzPresetsListEditorVm;
            // The timeout is set before ResumeTourAfterUserActions, so when that flag's setter
            // runs last, any result reported for the initial timeout is already in
            // _lastValidationResult.
            ResumeTourTimeout = resumeTourTimeout;
            ResumeTourFromPosition = resumeTourFromPosition;
            ResumeTourAfterUserActions = resumeTourAfterUserActions;

            DeleteCommand = new RelayCommand(DeletePtzTour);
            EditCommand = new RelayCommand(EditPtzTour);
        }

        /// <summary>
        /// Имя обхода
        /// </summary>
        public string TourName
        {
            get { return NotifyPropertyGet(() => TourName); }
            set
            {
                // An over-long name is dropped without notice and the old name is kept. For
                // example, a 21-character name is ignored, while a string of only whitespace
                // passes at any length.
                if (value.Length > MaxNameLength && !string.IsNullOrWhiteSpace(value))
                {
                    return;
                }
                NotifyPropertySet(() => TourName, value);
            }
        }

        private void EditPtzTour(object obj)
        {
            // Nothing in this class sets IsInEditMode back to false.
            IsInEditMode = true;
        }

        private void DeletePtzTour(object obj)
        {
            DeletePtzTourExecuted?.Invoke(this);
        }

        /// <summary>
        /// Stores the result for later reuse and publishes it at once, whatever the value of
        /// ResumeTourAfterUserActions.
        /// </summary>
        private void OnTourTimeoutValidationStatusChanged(ValidationResult validationResult)
        {
            _lastValidationResult = validationResult;
            ResumeTourTimeoutValidatorValidationResult = validationResult;
        }
    }
}
