// Stand-in for Prism 5 (Microsoft.Practices.Prism.MefExtensions.MefServiceLocatorAdapter): written from this project's callers.
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using Microsoft.Practices.ServiceLocation;

namespace Microsoft.Practices.Prism.MefExtensions
{
    /// <summary>
    /// An <see cref="IServiceLocator"/> over a MEF container. A key is a MEF contract name; without
    /// one the contract name of the type is used. Asking for <c>object</c> with a key matches any
    /// export of that contract name (this is how views are found by their full type name).
    /// </summary>
    public class MefServiceLocatorAdapter : ServiceLocatorImplBase
    {
        private readonly CompositionContainer _container;

        public MefServiceLocatorAdapter(CompositionContainer compositionContainer)
        {
            if (compositionContainer == null)
            {
                throw new ArgumentNullException("compositionContainer");
            }

            _container = compositionContainer;
        }

        /// <exception cref="ActivationException">No export matches, or more than one does.</exception>
        protected override object DoGetInstance(Type serviceType, string key)
        {
            List<Lazy<object, object>> exports = _container.GetExports(serviceType, null, key).ToList();
            if (exports.Count == 1)
            {
                return exports[0].Value;
            }

            string reason = exports.Count == 0 ? "Export not found" : "More than one export matches";
            throw new ActivationException(FormatActivationExceptionMessage(new CompositionException(reason), serviceType, key));
        }
    }
}
