using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;

namespace JalvaTor.Brivaria_certificate.Forms.controls
{
    /// <summary>
    /// An ErrorProvider that remembers the texts set on its controls: HasErrors tells whether any of
    /// them is not empty.
    /// </summary>
    public class ErrorProvider : System.Windows.Forms.ErrorProvider
    {
        private readonly Dictionary<Control, string> errors = new Dictionary<Control, string>();

        public ErrorProvider(IContainer container) : base(container)
        {
        }

        public bool HasErrors
        {
            get { return errors.Values.Any(e => !string.IsNullOrEmpty(e)); }
        }

        /// <summary>
        /// An empty text clears the control's mark.
        /// </summary>
        public new void SetError(Control control, string value)
        {
            errors[control] = value;
            base.SetError(control, value);
        }
    }
}
