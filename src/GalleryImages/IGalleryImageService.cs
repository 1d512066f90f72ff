namespace Pelrenor.PersonalISOGEN.ISOGENControlPanel.GalleryImages
{
    using System.Windows.Media;

    /// <summary>
    /// Gives the gallery's drawings by key.
    /// </summary>
    public interface IGalleryImageService
    {
        /// <summary>
        /// Returns the drawing stored under <paramref name="key"/> in Images.xaml, or null if there
        /// is none. "Unspecified" always exists.
        /// </summary>
        Drawing GetImage(string key);
    }
}
