// Stand-in for iText 7 barcodes (iText.Barcodes.Barcode128): Code 128 bars encoded from the value
// (ISO/IEC 15417), drawn as an image by iText.Layout.
using System;
using System.Collections.Generic;
using iText.Kernel.Font;
using iText.Kernel.Pdf;
using iText.Kernel.Pdf.Xobject;

namespace iText.Barcodes
{
    public class Barcode128
    {
        public const int CODE128 = 1;

        // Widths of bar, space, bar, space, bar, space for each symbol value 0..105; 106 is the stop.
        private static readonly string[] Patterns =
        {
            "212222", "222122", "222221", "121223", "121322", "131222", "122213", "122312", "132212", "221213",
            "221312", "231212", "112232", "122132", "122231", "113222", "123122", "123221", "223211", "221132",
            "221231", "213212", "223112", "312131", "311222", "321122", "321221", "312212", "322112", "322211",
            "212123", "212321", "232121", "111323", "131123", "131321", "112313", "132113", "132311", "211313",
            "231113", "231311", "112133", "112331", "132131", "113123", "113321", "133121", "313121", "211331",
            "231131", "213113", "213311", "213131", "311123", "311321", "331121", "312113", "312311", "332111",
            "314111", "221411", "431111", "111224", "111422", "121124", "121421", "141122", "141221", "112214",
            "112412", "122114", "122411", "142112", "142211", "241211", "221114", "413111", "241112", "134111",
            "111242", "121142", "121241", "114212", "124112", "124211", "411212", "421112", "421211", "212141",
            "214121", "412121", "111143", "111341", "131141", "114113", "114311", "411113", "411311", "113141",
            "114131", "311141", "411131", "211412", "211214", "211232", "2331112"
        };

        private const int CodeB = 100, StartB = 104, StartC = 105, Stop = 106;

        private string _code = "";
        private PdfFont _font;

        public Barcode128(PdfDocument document)
        {
            _font = PdfFontFactory.CreateFont("Helvetica");
        }

        public void SetCode(string code) => _code = code ?? "";

        public void SetCodeType(int codeType)
        {
            if (codeType != CODE128) throw new ArgumentException("Only CODE128 is supported.", nameof(codeType));
        }

        /// <summary>Null leaves out the human-readable text under the bars.</summary>
        public void SetFont(PdfFont font) => _font = font;

        /// <summary>Bars 0.8 pt per module and 24 pt high, as the library draws them by default.</summary>
        public PdfFormXObject CreateFormXObject(PdfDocument document)
            => new PdfFormXObject(Encode(_code), 0.8f, 24f, _font == null ? null : _code, _font);

        /// <summary>
        /// Symbol values for the text: all digits use code set C (two digits a symbol, an odd last
        /// digit in set B), anything else set B; then the check symbol (weighted sum mod 103).
        /// </summary>
        private static bool[] Encode(string text)
        {
            var symbols = new List<int>();
            bool digits = text.Length >= 2;
            foreach (char c in text) digits &= c >= '0' && c <= '9';
            if (digits)
            {
                symbols.Add(StartC);
                int i = 0;
                for (; i + 1 < text.Length; i += 2) symbols.Add((text[i] - '0') * 10 + (text[i + 1] - '0'));
                if (i < text.Length)
                {
                    symbols.Add(CodeB);
                    symbols.Add(text[i] - 32);
                }
            }
            else
            {
                symbols.Add(StartB);
                foreach (char c in text)
                {
                    if (c < 32 || c > 126) throw new ArgumentException($"Character '{c}' cannot be encoded in Code 128 B.");
                    symbols.Add(c - 32);
                }
            }

            int sum = symbols[0];
            for (int i = 1; i < symbols.Count; i++) sum += i * symbols[i];
            symbols.Add(sum % 103);
            symbols.Add(Stop);

            var modules = new List<bool>();
            foreach (int s in symbols)
            {
                bool bar = true;
                foreach (char w in Patterns[s])
                {
                    for (int k = 0; k < w - '0'; k++) modules.Add(bar);
                    bar = !bar;
                }
            }
            return modules.ToArray();
        }
    }
}
