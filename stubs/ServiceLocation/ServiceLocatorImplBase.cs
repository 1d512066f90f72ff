// Stand-in for CommonServiceLocator 1.x (Microsoft.Practices.ServiceLocation.ServiceLocatorImplBase): written from this project's callers.
using System;
using System.Globalization;

namespace Microsoft.Practices.ServiceLocation
{
    /// <summary>
    /// Base for locators: every public overload goes through <see cref="DoGetInstance"/>, and any
    /// failure there comes out as an <see cref="ActivationException"/>.
    /// </summary>
    public abstract class ServiceLocatorImplBase : IServiceLocator
    {
        public virtual object GetService(Type serviceType)
        {
            return GetInstance(serviceType, null);
        }

        public virtual object GetInstance(Type serviceType)
        {
            return GetInstance(serviceType, null);
        }

        public virtual object GetInstance(Type serviceType, string key)
        {
            try
            {
                return DoGetInstance(serviceType, key);
            }
            catch (ActivationException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new ActivationException(FormatActivationExceptionMessage(ex, serviceType, key), ex);
            }
        }

        public virtual TService GetInstance<TService>()
        {
            return (TService)GetInstance(typeof(TService), null);
        }

        public virtual TService GetInstance<TService>(string key)
        {
            return (TService)GetInstance(typeof(TService), key);
        }

        /// <summary>Returns the one instance for the type and key (key may be null).</summary>
        protected abstract object DoGetInstance(Type serviceType, string key);

        protected virtual string FormatActivationExceptionMessage(Exception actualException, Type serviceType, string key)
        {
            return string.Format(CultureInfo.CurrentCulture,
                "Activation error occurred while trying to get instance of type {0}, key \"{1}\": {2}",
                serviceType == null ? "(null)" : serviceType.Name, key, actualException.Message);
        }
    }
}
