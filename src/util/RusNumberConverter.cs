/*
 * Spells a whole number below 100 in Russian words and appends the matching form of the word for
 * sheet. Example: 21 gives "двадцать один лист".
 */
namespace JalvaTor.Brivaria_certificate.util
{
    /// <summary>
    /// Преобразует число в текст. UTF8.
    /// </summary>
    public static class RusNumberConverter
    {
        /// <summary>
        /// Index equals the number; entries end with a space so they join to the next word.
        /// </summary>
        private static readonly string[] _units = new string[]
                                                        {"",
                                                         "один ", "два ", "три ", "четыре ",
                                                         "пять ", "шесть ", "семь ", "восемь ",
                                                         "девять ", "десять ", "одиннадцать ",
                                                         "двенадцать ", "тринадцать ",
                                                         "четырнадцать ", "пятнадцать ",
                                                         "шестнадцать ", "семнадцать ",
                                                         "восемнадцать ", "девятнадцать "};

        /// <summary>
        /// Index is the tens digit; index 0 stays empty for numbers below ten.
        /// </summary>
        private static readonly string[] _tens = new string[]
                                                       {"", "десять ", "двадцать ", "тридцать ", "сорок ",
                                                        "пятьдесят ", "шестьдесят ", "семьдесят ",
                                                        "восемьдесят ", "девяносто "};

        private static string[] labels = new[] { "", "лист", "листа", "листов" };

        /// <summary>
        /// Получить строку по число. Обрабатывается только первые две цифры. 
        /// </summary>
        public static string Converte(this decimal value)
        {
            // Zero and numbers of 100 or more give an empty string.
            if (value >= 100 || value == 0)
                return "";

            string s = "";
            // Pads to two digits, so 3 becomes "03" with ten = 0 and num = 3, giving "три листа".
            string strI = value.ToString("00");
            int ten = int.Parse(strI[0].ToString());
            int num = int.Parse(strI[1].ToString());
            if (ten == 1)
            {
                // For 10 to 19 the whole number comes from _units. Setting num to 0 makes the noun
                // plural: 13 gives "тринадцать листов", not "листа".
                s += _units[10 + num];
                num = 0;
            }
            else
            {
                s += _tens[ten];
                s += _units[num];
            }
            // The noun follows the last digit: 1 gives "лист", 2 to 4 give "листа", anything else
            // "листов". Example: 40 gives "сорок листов".
            if (num == 1)
            {
                s += labels[1];
            }
            else if (num == 2 || num == 3 || num == 4)
            {
                s += labels[2];
            }
            else
            {
                s += labels[3];
            }
            return s;
        }
    }
}
