/*
 * View model for the wizard step where the user types a soft-key activation code. Every assignment
 * to ActivationCode strips invisible characters, then recomputes the error flag and CanNext from
 * the cleaned text. GoNext hands a valid code to the Success callback and GoBack calls Back. Both
 * callbacks are public fields that the owner sets and Dispose clears.
 */
using System;
using System.Linq;
using System.Linq.Expressions;

namespace Configurator.LicenseInstall
{
    /// <summary>
    /// Шаг ввода кода активации софт-ключа
    /// </summary>
    internal class SoftKeyActivationCodeEntererVm : LicenseInstallStepVm
    {
        #region Events

        /// <summary>
        /// Plain delegate fields rather than events, so an assignment replaces any handler set
        /// before.
        /// </summary>
        public Action<Guid> Success;
        public Action Back;

        #endregion

        #region Public properties

        public string ActivationCode
        {
            get { return NotifyPropertyGet(() => ActivationCode); }
            set
            {
                // Whitespace, zero-width spaces and byte-order marks are removed, so a code pasted
                // with surrounding spaces or a trailing line break still parses; null becomes an
                // empty string.
                var newActivationCodeValue = GetTrimmedString(value);
                // The value has to be stored before the checks below, because
                // TryGetValidActivationCode reads it back through the getter.
                NotifyPropertySet(() => ActivationCode, newActivationCodeValue);
                // The error flag is raised only for non-empty invalid text, so an empty box shows
                // no error but still keeps Next disabled.
                IsIncorrectCorrectGuidEntered = !string.IsNullOrEmpty(newActivationCodeValue)
                                                && TryGetValidActivationCode().HasValue == false;
                CanNext = TryGetValidActivationCode().HasValue;
            }
        }

        public bool IsIncorrectCorrectGuidEntered
        {
            get { return NotifyPropertyGet(() => IsIncorrectCorrectGuidEntered); }
            set { NotifyPropertySet(() => IsIncorrectCorrectGuidEntered, value); }
        }
        
        #endregion

        #region Constructors

        public SoftKeyActivationCodeEntererVm(Guid activationCode)
        {
            // Going back is always allowed from this step.
            CanBack = true;
            // Guid.Empty means there is no code to prefill. Any other value goes through the
            // setter, so the error flag and CanNext match it straight away.
            if (activationCode != Guid.Empty)
            {
                ActivationCode = activationCode.ToString();
            }
        }

        #endregion

        #region Public methods

        public override void Dispose()
        {
            Success = null;
            Back = null;
        }

        public override void GoNext()
        {
            var activationCode = TryGetValidActivationCode();
            // If GoNext is called while the text is invalid, nothing happens and Success is not
            // invoked.
            if (activationCode == null)
            {
                return;
            }
            Success?.Invoke(activationCode.Value);
        }

        public override void GoBack()
        {
            Back?.Invoke();
        }
        #endregion

        #region Private methods

        /// <summary>
        /// Загдается о том что строка будет неупрощаемого вида. То есть все пробелы и под.символы будут вырезаны тут.
        /// </summary>
        private string GetTrimmedString(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return string.Empty;
            }
            // Keeps the remaining characters in their original order, e.g. "ab c" becomes "abc".
            return new string(text.Where(IsPrintableCharacter).ToArray());
        }

        /// <summary>
        /// Означает символ, который можно ввести визуально.
        /// </summary>
        private bool IsPrintableCharacter(char c)
        {
            return !(char.IsWhiteSpace(c)
                     || c == '\u200B'
                     || c == '\uFEFF');
        }

        /// <summary>
        /// Returns null for empty text, for text Guid.TryParse rejects, and for Guid.Empty, which
        /// parses but is refused. Any other form TryParse accepts, such as hyphenated or braced,
        /// yields the parsed Guid.
        /// </summary>
        private Guid? TryGetValidActivationCode()
        {
            var activationCode = ActivationCode;
            if (string.IsNullOrEmpty(activationCode))
            {
                return null;
            }
            Guid correctActivationCode;
            if (Guid.TryParse(activationCode, out correctActivationCode) == false)
            {
                return null;
            }
            if (correctActivationCode == Guid.Empty)
            {
                return null;
            }
            return correctActivationCode;
        }

        #endregion
    }
}
