/*
 * Adds the current cursor position to the field name and available size of MacroStringEventArgs,
 * passing those two to the base constructor and keeping the position read-only.
 */
namespace JalvaTor.Brivaria_certificate.Forms.events
{
    public class MacroStringMinimizeEventArgs:MacroStringEventArgs
    {
        private int current_cursor_pos;

        public int Current_cursor_pos
        {
            get { return current_cursor_pos; }
        }

        public MacroStringMinimizeEventArgs(string fieldName, int available_size, int current_cursor_pos)
            : base(fieldName, available_size)
        {
            this.current_cursor_pos = current_cursor_pos;
        }
    }
}
