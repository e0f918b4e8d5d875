/*
 * Event data that carries the model a user picked, of any type, read back through the read-only
 * ChoosenModel property.
 */
using System;

namespace JalvaTor.Brivaria_certificate.Forms.events
{
    public class ChooseEventArgs<MODEL> : EventArgs
    {
        private MODEL choosenModel;

        public MODEL ChoosenModel
        {
            get { return choosenModel; }
        }

        public ChooseEventArgs(MODEL model)
        {
            choosenModel = model;
        }
    }
}
