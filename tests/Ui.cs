using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace JalvaTor.Brivaria_certificate.Tests {

    /// <summary>
    /// Drives the forms as a user does: their controls are read from their fields, their buttons
    /// and menu items run through their handlers, and the modal dialogs they open are handled.
    /// </summary>
    internal static class Ui {

        private const BindingFlags Own = BindingFlags.Instance | BindingFlags.NonPublic;

        internal static T Field<T>(object form, string name) {
            Type type = form.GetType();
            while (type.GetField(name, Own) == null)
                type = type.BaseType;
            return (T)type.GetField(name, Own).GetValue(form);
        }

        /// <summary>
        /// Runs an event handler of target, sent by sender (target itself when not given).
        /// </summary>
        internal static void Call(object target, string handler, object sender = null, EventArgs e = null) {
            Type type = target.GetType();
            while (type.GetMethod(handler, Own | BindingFlags.Public) == null)
                type = type.BaseType;
            type.GetMethod(handler, Own | BindingFlags.Public).Invoke(target, new[] { sender ?? target, e ?? EventArgs.Empty });
        }

        /// <summary>
        /// Types text into a box of a form or row, as leaving the box then writes it.
        /// </summary>
        internal static void Type(Control owner, string box, string text) {
            TextBoxBase tb = Field<TextBoxBase>(owner, box);
            tb.Text = text;
            tb.DataBindings["Text"].WriteValue();
        }

        internal static IEnumerable<Control> Descendants(Control control) {
            return control.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(Descendants(c)));
        }

        /// <summary>
        /// Runs act and gives the texts of the modal dialogs it shows, closing each; drive, when
        /// given, handles the first dialog instead.
        /// </summary>
        internal static List<string> Dialogs(Action act, Action<Form> drive = null) {
            List<string> shown = new List<string>();
            using (Timer timer = new Timer { Interval = 50 }) {
                timer.Tick += delegate {
                    Form dialog = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal && f.Visible);
                    if (dialog == null)
                        return;
                    Action<Form> d = drive;
                    drive = null;
                    if (d != null) {
                        d(dialog);
                    } else {
                        shown.Add(dialog.Text + ": " + string.Join(" ", Descendants(dialog).Select(c => c.Text)));
                        dialog.Close();
                    }
                };
                timer.Start();
                act();
            }
            return shown;
        }
    }
}
