using System;

namespace JalvaTor.Brivaria_certificate.Forms.messages
{
    /// <summary>
    /// Shows FrmErrorMessage modally. Titles and contents are resource keys; a text with no entry
    /// is shown as it stands.
    /// </summary>
    public static class ErrorMessage
    {
        public static void Show(string content, Exception ex)
        {
            using (FrmErrorMessage frm = new FrmErrorMessage(content, ex))
                frm.ShowDialog();
        }

        public static void Show(string titleKey, string content)
        {
            using (FrmErrorMessage frm = new FrmErrorMessage(titleKey, content))
                frm.ShowDialog();
        }

        /// <summary>
        /// Logs after the dialog closes, because LogError reads the text that Load filled in.
        /// </summary>
        public static void ShowAndLog(string contentKey, Exception ex)
        {
            using (FrmErrorMessage frm = new FrmErrorMessage(contentKey, ex))
            {
                frm.ShowDialog();
                frm.LogError();
            }
        }
    }
}
