// Stand-in for CommonServiceLocator 1.x (Microsoft.Practices.ServiceLocation.IServiceLocator): written from this project's callers.
using System;

namespace Microsoft.Practices.ServiceLocation
{
    /// <summary>
    /// Resolves instances from whatever container sits behind it. A key is the container's name
    /// for a registration (for MEF, the contract name).
    /// </summary>
    public interface IServiceLocator : IServiceProvider
    {
        object GetInstance(Type serviceType);

        object GetInstance(Type serviceType, string key);

        TService GetInstance<TService>();

        TService GetInstance<TService>(string key);
    }
}
