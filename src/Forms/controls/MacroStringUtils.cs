/*
 * Sizes a MacroString row to fit its text. The helpers find RichTextBox children of the row's
 * tlpMain by their Tag and estimate each box's height as one measured line of its font times the
 * line count, plus the border. SetHeightMacroStringByTextBound sets the row height to the largest
 * of these values, the fixed heights and the row's minimum height. The IsFullText checks compare a
 * computed height with fixed per-column ceilings, and GetColumnNameMaximumHeightFont reports the
 * Tag of the text control with the largest font.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace JalvaTor.Brivaria_certificate.Forms.controls
{
    public class MacroStringUtils
    {
        // лимиты высot RichTexbox, подстраиваемые контролы должны быть не меньше данных пололок
        private const int grafa1_1_text_height_px = 94;
        private const int grafa1_2_text_height_px = 54;
        private const int grafa1_width_px = 346;
        private const int grafa3_text_height_px = 88;
        private const int grafa3_text_width_px = 342;
        private const int grafa5_text_height_px = 96;


        public static bool IsFullTextGrafa1_1(int newHeight)
        {
            // The comparison is strict, so a height exactly equal to the ceiling (94 here) does
            // not count as full.
            return  newHeight > grafa1_1_text_height_px;
        }

        public static bool IsFullTextGrafa1_2(int newHeight)
        {
            return newHeight > grafa1_2_text_height_px;
        }

        public static bool IsFullTextGrafa3(int newHeight)
        {
            return newHeight > grafa3_text_height_px;
        }

        public static bool IsFullTextGrafa5(int newHeight)
        {
            return newHeight > grafa5_text_height_px;
        }

        public static int GetRichTextBoxHeight(RichTextBox ctrl)
        {
            Font f = ctrl.Font;
            int stringLength = ctrl.Text.Length;

            // GetLineFromCharIndex returns the zero-based line of the last character, counting
            // wrapped lines, so adding 1 gives the line count; empty text gives one line.
            int lineCount = ctrl.GetLineFromCharIndex(stringLength) + 1;

            // The difference between the outer bounds and the client area is the border and
            // non-client space, which is added once on top of the text lines.
            int diff = ctrl.Bounds.Height - ctrl.ClientSize.Height;

            // A single space is measured to get one line's height in this font. For example, a 15
            // px line, 3 lines and a 4 px border give 15 * 3 + 4 = 49.
            float height = (TextRenderer.MeasureText(" ", f).Height * (lineCount)) + diff;
            return (int)height;
        }

        public static int GetRichTextBoxHeightLines(RichTextBox ctrl, int line_count)
        {
            Font f = ctrl.Font;
            int stringLength = ctrl.Text.Length;

            // The caller supplies the line count instead of the text, so the height for a chosen
            // number of lines can be computed before the text fills them.
            int lineCount = line_count;

            int diff = ctrl.Bounds.Height - ctrl.ClientSize.Height;

            float height = (TextRenderer.MeasureText(" ", f).Height * (lineCount)) + diff;
            return (int)height;
        }

        public static int GetRichTextBoxHeightLines(MacroString ctrl, string fieldName, int line_count)
        {
            foreach (Control c in ctrl.tlpMain.Controls)
            {
                // The match requires the exact RichTextBox type, so a subclass is skipped, and a
                // Tag that is not a string makes the cast throw.
                if (c.Tag != null && ((string)c.Tag).Equals(fieldName) && c.GetType().Equals(typeof(RichTextBox)))
                {
                    return MacroStringUtils.GetRichTextBoxHeightLines((RichTextBox)c, line_count);
                }
            }
            // Returns 0 when no box carries the Tag, so a caller that takes a maximum is not
            // affected.
            return 0;
        }

        // определить высоту RichTextBox внутри MacroString по значению Tag
        public static int GetRichTextBoxHeight(MacroString ctrl, string fieldName)
        {
            foreach (Control c in ctrl.tlpMain.Controls)
            {
                    if (c.Tag != null && ((string)c.Tag).Equals(fieldName) && c.GetType().Equals(typeof(RichTextBox)) )
                    {
                        return MacroStringUtils.GetRichTextBoxHeight((RichTextBox)c);
                    }
            }
            return 0;
        }

        public static void SetHeightMacroStringByTextBound(MacroString ctrl)
        {
            // высоты контролов на форме
            int heightNumber = 36;// контрол без RichTextBox
            // Columns whose box is absent keep these starting values: 0 for measured columns, so
            // they drop out of the maximum, and 36 for the number and weight columns.
            int heightTitle = 0;
            int heightOrigin = 0;
            int heightBrutto = 36;
            int heightDocument = 0;

            // посчитать высоты каждого RichTextBox
            foreach (Control c in ctrl.tlpMain.Controls)
            {
                if (c.GetType().Equals(typeof(RichTextBox)) && c.Tag != null && !string.IsNullOrEmpty((string)c.Tag))
                {
                    if(((string)c.Tag).Equals("PackageCount"))
                    {
                        // A PackageCount box sets a fixed 42 instead of measuring its text.
                        heightNumber = 42;
                    }
                    if(((string)c.Tag).Equals("Title"))
                    {
                        heightTitle = MacroStringUtils.GetRichTextBoxHeight((RichTextBox)c);
                    }
                    if(((string)c.Tag).Equals("Origin"))
                    {
                        heightOrigin = MacroStringUtils.GetRichTextBoxHeight((RichTextBox)c);
                    }
                    if (((string)c.Tag).Equals("Brutto"))
                    {
                        heightBrutto = 42;
                    }
                    if (((string)c.Tag).Equals("Documents"))
                    {
                        heightDocument = MacroStringUtils.GetRichTextBoxHeight((RichTextBox)c);
                    }
                }
            }

            // For example, Title 49, Origin 30, Documents 64, fixed 42 and 36, and a minimum of 40
            // give a row height of 64.
            ctrl.Height = Math.Max(
                            Math.Max(
                                Math.Max(heightNumber, heightTitle),
                                Math.Max(heightOrigin, heightBrutto)),
                                Math.Max(heightDocument,ctrl.MinimumSize.Height)
                            );

        }

        public static string GetColumnNameMaximumHeightFont(MacroString ctrl)
        {
            string s = string.Empty;
            float height = 0;
            // найти текстовый контрол с наибольшим шрифтом
            foreach(Control c in ctrl.tlpMain.Controls)
            {
                // Plain TextBox controls are compared too. The result stays empty when no text
                // control has a font size above 0.
                if (c.GetType().Equals(typeof(RichTextBox)) || c.GetType().Equals(typeof(TextBox)))
                {
                    // On equal sizes the first control found is kept.
                    if (c.Font.Size > height)
                    {
                        height = c.Font.Size;
                        s = (string)c.Tag;
                    }
                }
            }

            return s;
        }

    }
}
