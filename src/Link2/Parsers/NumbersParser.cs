using System;
using System.Text;

namespace Link2.Parsers
{
    /// <summary>
    /// Pulls the phone number out of the text a phone shows for it, so contact numbers written
    /// in different ways ("+1 (555) 010-0199", "+15550100199 Mobile") give the same short number.
    /// </summary>
    public class NumbersParser
    {
        /// <summary>
        /// The first run of digits in text, with the separators inside it (spaces, dashes, dots,
        /// brackets, slashes) dropped and a leading '+' kept. Text without digits is returned
        /// trimmed, as it is.
        /// </summary>
        public string FindNumber(string text)
        {
            if (text == null)
            {
                return string.Empty;
            }

            StringBuilder number = new StringBuilder();
            bool started = false;
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (char.IsDigit(c))
                {
                    if (!started && i > 0 && PlusBefore(text, i))
                    {
                        number.Append('+');
                    }
                    started = true;
                    number.Append(c);
                }
                else if (started && !IsSeparator(c))
                {
                    break;
                }
            }

            if (number.Length == 0)
            {
                return text.Trim();
            }
            return number.ToString();
        }

        private static bool IsSeparator(char c)
        {
            return c == ' ' || c == '-' || c == '.' || c == '(' || c == ')' || c == '/' || c == '\u00A0';
        }

        /// <summary>
        /// True when a '+' comes before position index with only separators between.
        /// </summary>
        private static bool PlusBefore(string text, int index)
        {
            for (int i = index - 1; i >= 0; i--)
            {
                if (text[i] == '+')
                {
                    return true;
                }
                if (!IsSeparator(text[i]))
                {
                    return false;
                }
            }
            return false;
        }
    }
}
