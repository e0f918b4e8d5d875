/*
 * Event data that names a field and its available size, both fixed at construction and exposed
 * read-only; MacroStringMinimizeEventArgs extends it with a cursor position.
 */
using System;

namespace JalvaTor.Brivaria_certificate.Forms.events
{
    public class MacroStringEventArgs : EventArgs
    {
        private string fieldName;
        private int available_size;

        public string FieldName
        {
            get { return fieldName; }
        }

        public int Available_size
        {
            get { return available_size; }
        }

        public MacroStringEventArgs(string fieldName, int available_size)
        {
            this.fieldName = fieldName;
            this.available_size = available_size;
        }
    }
}
