using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Media;

namespace Pelrenor.PersonalISOGEN.ISOGENControlPanel.Graphics
{
    /// <summary>
    /// Colour tables of the drawing formats, indexed by colour number. The tables are partial: they
    /// hold the standard colours only, and callers handle a colour number that is not listed.
    /// </summary>
    internal static class ColourTables
    {
        /// <summary>
        /// AutoCAD Color Index (DXF, DWG): the standard colours 1-9 and the greys 250-255.
        /// </summary>
        public static IDictionary<int, Color> AutoCad { get; } = Table(
            1, Rgb(255, 0, 0), 2, Rgb(255, 255, 0), 3, Rgb(0, 255, 0), 4, Rgb(0, 255, 255), 5, Rgb(0, 0, 255),
            6, Rgb(255, 0, 255), 7, Rgb(255, 255, 255), 8, Rgb(128, 128, 128), 9, Rgb(192, 192, 192),
            250, Rgb(51, 51, 51), 251, Rgb(80, 80, 80), 252, Rgb(105, 105, 105), 253, Rgb(130, 130, 130),
            254, Rgb(190, 190, 190), 255, Rgb(255, 255, 255));

        /// <summary>
        /// MicroStation default colour table (DGN): colours 0-15.
        /// </summary>
        public static IDictionary<int, Color> MicrostationStd { get; } = Table(
            0, Rgb(255, 255, 255), 1, Rgb(0, 0, 255), 2, Rgb(0, 255, 0), 3, Rgb(255, 0, 0), 4, Rgb(255, 255, 0),
            5, Rgb(255, 0, 255), 6, Rgb(255, 127, 0), 7, Rgb(0, 255, 255), 8, Rgb(64, 64, 64), 9, Rgb(192, 192, 192),
            10, Rgb(254, 0, 96), 11, Rgb(160, 224, 0), 12, Rgb(0, 254, 160), 13, Rgb(128, 0, 160),
            14, Rgb(176, 176, 176), 15, Rgb(0, 240, 240));

        /// <summary>
        /// SmartSketch and Shape2d (IGR, SHA): black and the basic colours, numbered as in the
        /// AutoCAD index since these formats bring no palette of their own here.
        /// </summary>
        public static IDictionary<int, Color> Rad { get; } = Table(
            0, Rgb(0, 0, 0), 1, Rgb(255, 0, 0), 2, Rgb(255, 255, 0), 3, Rgb(0, 255, 0), 4, Rgb(0, 255, 255),
            5, Rgb(0, 0, 255), 6, Rgb(255, 0, 255), 7, Rgb(255, 255, 255));

        private static Color Rgb(byte r, byte g, byte b)
        {
            return Color.FromRgb(r, g, b);
        }

        /// <summary>
        /// Builds a read-only table from pairs of colour number and colour.
        /// </summary>
        private static IDictionary<int, Color> Table(params object[] pairs)
        {
            var table = new Dictionary<int, Color>();
            for (int i = 0; i < pairs.Length; i += 2)
            {
                table.Add((int)pairs[i], (Color)pairs[i + 1]);
            }
            return new ReadOnlyDictionary<int, Color>(table);
        }
    }
}
