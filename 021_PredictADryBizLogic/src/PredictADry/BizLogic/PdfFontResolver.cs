using System;
using System.IO;
using System.Linq;
using PdfSharp.Fonts;

namespace PredictADry.BizLogic
{
    /// <summary>
    /// The fonts of the work-authorization PDFs where Windows' own fonts (GDI) cannot be read: the TrueType files
    /// of the system's font folder, the one named like the family when there is one, else DejaVu Sans (or the first found).
    /// </summary>
    internal class PdfFontResolver : IFontResolver
    {
        private const string CON_FONT_FOLDER = "/usr/share/fonts";
        private const string CON_DEFAULT_FONT = "DejaVuSans.ttf";

        /// <summary>
        /// Serves the PDFs' fonts from the system's font folder unless the program runs on Windows.
        /// </summary>
        internal static void Register()
        {
            if (Environment.OSVersion.Platform != PlatformID.Win32NT && GlobalFontSettings.FontResolver == null && Directory.Exists(CON_FONT_FOLDER))
                GlobalFontSettings.FontResolver = new PdfFontResolver();
        }

        public FontResolverInfo ResolveTypeface(string familyName, bool isBold, bool isItalic)
        {
            string[] files = Directory.GetFiles(CON_FONT_FOLDER, "*.ttf", SearchOption.AllDirectories);
            string wanted = familyName.Replace(" ", string.Empty) + ".ttf";
            string file = files.FirstOrDefault(f => string.Equals(Path.GetFileName(f), wanted, StringComparison.OrdinalIgnoreCase))
                ?? files.FirstOrDefault(f => Path.GetFileName(f) == CON_DEFAULT_FONT) ?? files.First();
            return new FontResolverInfo(file, isBold, isItalic);
        }

        public byte[] GetFont(string faceName)
        {
            return File.ReadAllBytes(faceName);
        }
    }
}
