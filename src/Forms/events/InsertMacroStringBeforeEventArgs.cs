/*
 * Event data that carries one MacroString control reference, set once by the constructor and
 * exposed read-only as CurrentMacroString, so handlers can see which macro string the event
 * concerns.
 */
using System;
using JalvaTor.Brivaria_certificate.Forms.controls;

namespace JalvaTor.Brivaria_certificate.Forms.events
{
    public class InsertMacroStringBeforeEventArgs : EventArgs
    {
        private MacroString currentMacroString;

        public MacroString CurrentMacroString
        {
            get { return currentMacroString; }
        }

        public InsertMacroStringBeforeEventArgs(MacroString macroString)
        {
            this.currentMacroString = macroString;
        }
    }
}
