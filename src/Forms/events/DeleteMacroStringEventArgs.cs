using System;
using JalvaTor.Brivaria_certificate.Forms.controls;

namespace JalvaTor.Brivaria_certificate.Forms.events
{
    /// <summary>
    /// Аргументы события удаления макрострок.
    /// </summary>
    public class DeleteMacroStringEventArgs : System.EventArgs
    {
        /// <summary>
        /// Текущая макросторка
        /// </summary>
        private MacroString currentMacroString;
        /// <summary>
        /// Текущая макросторка
        /// </summary>
        public MacroString CurrentMacroString
        {
            // Read-only. The line being deleted is fixed when the arguments are built.
            get { return currentMacroString; }
        }

        #region Конструкторы
        /// <summary>Конструктор</summary>
        public DeleteMacroStringEventArgs(MacroString macroString)
        {
            // There is no null check, so handlers may receive a null line.
            currentMacroString = macroString;
        }
        #endregion

    }
}
