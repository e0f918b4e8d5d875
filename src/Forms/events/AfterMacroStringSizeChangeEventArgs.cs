/*
 * Event data that carries the name of the field whose macro string size changed; the constructor
 * sets it once and it is only read afterwards.
 */
using System;

namespace JalvaTor.Brivaria_certificate.Forms.events
{
    public class AfterMacroStringSizeChangeEventArgs : EventArgs
    {
        private string fieldName;
        public string FieldName
        {
            get
            {
                return fieldName;
            }
        }

        public AfterMacroStringSizeChangeEventArgs(string fieldName)
        {
            this.fieldName = fieldName;
        }

    }
}
