// Stand-in for ArabicSupport (a Unity plug-in that shapes Arabic text for a left-to-right renderer).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace ArabicSupport
{
    public static class ArabicFixer
    {
        // Each letter's first presentation form (isolated, then final, initial, medial) and how many it has:
        // FormKC maps every form in U+FE80 to U+FEFC back to its letter.
        private static readonly Dictionary<char, (char first, int count)> forms = new Dictionary<char, (char, int)>();

        static ArabicFixer()
        {
            for (char form = '\uFE80'; form <= '\uFEFC'; form++)
            {
                string letter = form.ToString().Normalize(NormalizationForm.FormKC);
                if (letter.Length != 1) { continue; }
                forms[letter[0]] = forms.TryGetValue(letter[0], out var known) ? (known.first, known.count + 1) : (form, 1);
            }
        }

        public static string Fix(string str)
        {
            if (!str.Any(forms.ContainsKey)) { return str; }
            char[] shaped = str.ToCharArray();
            for (int i = 0; i < str.Length; i++)
            {
                if (!forms.TryGetValue(str[i], out var letter)) { continue; }
                bool joinsPrevious = i > 0 && forms.TryGetValue(str[i - 1], out var previous) && previous.count == 4;
                bool joinsNext = letter.count == 4 && i + 1 < str.Length && forms.TryGetValue(str[i + 1], out var next) && next.count > 1;
                int form = (joinsPrevious ? 1 : 0) + (joinsNext ? 2 : 0);
                shaped[i] = (char)(letter.first + Math.Min(form, letter.count - 1));
            }
            Array.Reverse(shaped);
            return new string(shaped);
        }
    }
}
