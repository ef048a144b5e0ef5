// Stand-in for the iTextSharp 5 member names the program uses, which no package registry here
// serves. The program references iTextSharp.LGPLv2.Core (a port of the same library), which has
// these classes but names a few members otherwise; C# 14 static extension members give the port
// the iText 5 names, so `new Font(Font.FontFamily.HELVETICA, 10, Font.BOLD, BaseColor.BLACK)`
// binds to the port's Font(int, float, int, BaseColor). Only the names the program uses.
namespace iTextSharp.text
{
    public static class ITextSharp5Names
    {
        extension(BaseColor)
        {
            public static BaseColor BLACK => BaseColor.Black;
            public static BaseColor GRAY => BaseColor.Gray;
            public static BaseColor LIGHT_GRAY => BaseColor.LightGray;
            public static BaseColor WHITE => BaseColor.White;
        }

        extension(Chunk)
        {
            public static Chunk NEWLINE => Chunk.Newline;
        }

        extension(Font)
        {
            /// <summary>iText 5's nested enum Font.FontFamily, as the port's int family values.</summary>
            public static FontFamilyNames FontFamily => FontFamilyNames.Instance;
        }

        public sealed class FontFamilyNames
        {
            internal static readonly FontFamilyNames Instance = new FontFamilyNames();

            public int HELVETICA => Font.HELVETICA;
            public int TIMES_ROMAN => Font.TIMES_ROMAN;
        }
    }
}
