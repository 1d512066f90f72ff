/*
 * Provides one MEF-shared instance that maps a resource key to a Drawing held in a XAML resource
 * dictionary. The dictionary is loaded on the first request and reused afterwards.
 */
namespace Pelrenor.PersonalISOGEN.ISOGENControlPanel.GalleryImages
{
    using System;
    using System.ComponentModel.Composition;
    using System.Windows;
    using System.Windows.Media;

    /// <summary>
    /// Looks the drawings up in this assembly's Images.xaml, loaded once on first use.
    /// </summary>
    [Export(typeof(IGalleryImageService))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class GalleryImageService : IGalleryImageService
    {
        private static readonly Uri ImagesUri = new Uri("/GalleryImages;component/Images.xaml", UriKind.Relative);

        private ResourceDictionary _images;

        public Drawing GetImage(string key)
        {
            if (key == null)
                throw new ArgumentNullException("key");
            // If loading throws, _images stays null, so the next call tries the load again.
            if (_images == null)
                _images = (ResourceDictionary)Application.LoadComponent(ImagesUri);
            // A missing key, or a resource that is not a Drawing, gives null rather than an
            // exception.
            return _images[key] as Drawing;
        }
    }
}
