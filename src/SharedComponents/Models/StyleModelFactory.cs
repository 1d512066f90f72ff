using Pelrenor.PersonalISOGEN.ProjectManagerNet.StyleHandling;

namespace Pelrenor.PersonalISOGEN.ISOGENControlPanel.Models
{
    public static class StyleModelFactory
    {
        /// <summary>
        /// A model over a copy of the style (so the caller's Style is never changed through it),
        /// saved to path.
        /// </summary>
        public static IStyleModel FromStyle(Style style, string path)
        {
            return new StyleModel(new Style(style), path);
        }
    }
}
