// Stand-in for CommonServiceLocator 1.x (Microsoft.Practices.ServiceLocation.ServiceLocator): written from this project's callers.
namespace Microsoft.Practices.ServiceLocation
{
    /// <summary>Returns the locator that <see cref="ServiceLocator.Current"/> hands out.</summary>
    public delegate IServiceLocator ServiceLocatorProvider();

    /// <summary>
    /// The application-wide entry point to the container.
    /// </summary>
    public static class ServiceLocator
    {
        private static ServiceLocatorProvider _currentProvider;

        /// <summary>
        /// The locator of the provider set with <see cref="SetLocatorProvider"/>; null while no
        /// provider has been set (callers test for that).
        /// </summary>
        public static IServiceLocator Current
        {
            get { return _currentProvider == null ? null : _currentProvider(); }
        }

        public static void SetLocatorProvider(ServiceLocatorProvider newProvider)
        {
            _currentProvider = newProvider;
        }
    }
}
