/*
 * Event data that carries a new font size and the name of the field it applies to. Both values are
 * set once in the constructor and are exposed through read-only properties.
 */
using System;

namespace JalvaTor.Brivaria_certificate.Forms.events
{
    public class MacroStringFontChangeEventArgs : EventArgs
    {
        private float newFontSize;
        private string fieldName;

        public float NewFontSize
        {
            get
            {
                return newFontSize;
            }
        }

        public string FieldName
        {
            get
            {
                return fieldName;
            }
        }
        
        public MacroStringFontChangeEventArgs(float newFontSize, string fieldName)
        {
            this.newFontSize = newFontSize;
            this.fieldName = fieldName;
        }
    }
}
