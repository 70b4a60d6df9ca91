// Stand-in for the back office's documents: a one-page PDF made on the spot from a record's lines (PdfPig writes it).
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UglyToad.PdfPig.Content;
using UglyToad.PdfPig.Core;
using UglyToad.PdfPig.Fonts.Standard14Fonts;
using UglyToad.PdfPig.Writer;

namespace PortalApi
{
    public static class PdfFile
    {
        public static byte[] Create(string title, IEnumerable<string> lines)
        {
            var builder = new PdfDocumentBuilder();
            var font = builder.AddStandard14Font(Standard14Font.Helvetica);
            var page = builder.AddPage(PageSize.A4);
            double top = 780;
            page.AddText(Plain(title), 16, new PdfPoint(50, top), font);
            foreach (var line in lines)
            {
                top -= 20;
                page.AddText(Plain(line), 11, new PdfPoint(50, top), font);
            }
            return builder.Build();
        }

        /// <summary>
        /// Helvetica has no Polish letters: they are written without their marks
        /// </summary>
        private static string Plain(string text)
        {
            var letters = text.Replace('ł', 'l').Replace('Ł', 'L').Normalize(NormalizationForm.FormD)
                .Where(c => CharUnicodeInfo.GetUnicodeCategory(c) != UnicodeCategory.NonSpacingMark && c < 128);
            return new string(letters.ToArray());
        }
    }
}
