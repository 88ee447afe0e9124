using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PdfSharp.Fonts;

namespace MoneylenderEntities3
{
    /// <summary>
    /// Finds the TrueType files of the fonts templates name, for PDFsharp: in the Windows fonts
    /// folder and in the usual Linux font folders (Debian's fonts-dejavu-core gives
    /// /usr/share/fonts/truetype/dejavu). A family with no file of its own is drawn in DejaVu Sans,
    /// Serif or Sans Mono by its kind, and a missing bold or italic face is simulated.
    /// </summary>
    public class PdfFontResolver : IFontResolver
    {
        private static readonly string[] Folders =
        {
            Environment.GetFolderPath(Environment.SpecialFolder.Fonts),
            "/usr/share/fonts", "/usr/local/share/fonts",
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".fonts")
        };

        // File names (lower case, no extension, no spaces) to full paths.
        private readonly Dictionary<string, string> files = new Dictionary<string, string>();

        public PdfFontResolver()
        {
            foreach (string folder in Folders.Where(f => !string.IsNullOrEmpty(f) && Directory.Exists(f)))
                foreach (string file in Directory.EnumerateFiles(folder, "*.ttf", SearchOption.AllDirectories))
                {
                    string key = Path.GetFileNameWithoutExtension(file).Replace(" ", "").ToLowerInvariant();
                    if (!files.ContainsKey(key))
                        files[key] = file;
                }
        }

        /// <summary>
        /// Makes PDFsharp use this resolver unless one is set already.
        /// </summary>
        public static void Install()
        {
            if (GlobalFontSettings.FontResolver == null)
                GlobalFontSettings.FontResolver = new PdfFontResolver();
        }

        public FontResolverInfo ResolveTypeface(string familyName, bool isBold, bool isItalic)
        {
            string family = familyName.Replace(" ", "").ToLowerInvariant();
            string fallback = family.Contains("courier") || family.Contains("mono") || family.Contains("consol") ? "dejavusansmono"
                : family.Contains("times") || family.Contains("serif") || family.Contains("georgia") || family.Contains("garamond") ? "dejavuserif"
                : "dejavusans";
            foreach (string name in new[] { family, fallback })
            {
                string file = Face(name, isBold, isItalic);
                if (file != null)
                    return new FontResolverInfo(file);
                file = Face(name, false, false);
                if (file != null)
                    return new FontResolverInfo(file, isBold, isItalic);
            }
            return null;
        }

        /// <summary>
        /// The file of one face: Windows names (arialbd, ariali, arialbi) or Linux ones
        /// (DejaVuSans-Bold, -Oblique, -BoldOblique, -Italic).
        /// </summary>
        private string Face(string family, bool bold, bool italic)
        {
            string[] suffixes = bold && italic ? new[] { "bi", "z", "-bolditalic", "-boldoblique", "bolditalic" }
                : bold ? new[] { "bd", "b", "-bold", "bold" }
                : italic ? new[] { "i", "-italic", "-oblique", "italic" }
                : new[] { "", "-regular", "-book", "regular" };
            foreach (string suffix in suffixes)
            {
                string file;
                if (files.TryGetValue(family + suffix, out file))
                    return file;
            }
            return null;
        }

        public byte[] GetFont(string faceName) => File.ReadAllBytes(faceName);
    }
}
