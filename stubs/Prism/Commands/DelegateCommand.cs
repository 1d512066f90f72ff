// Stand-in for Prism 5 (Microsoft.Practices.Prism.Commands.DelegateCommand, DelegateCommand<T>): written from this project's callers.
using System;
using System.Reflection;

namespace Microsoft.Practices.Prism.Commands
{
    /// <summary>A command without a parameter; it can always execute unless a guard is given.</summary>
    public class DelegateCommand : DelegateCommandBase
    {
        public DelegateCommand(Action executeMethod)
            : this(executeMethod, () => true)
        {
        }

        public DelegateCommand(Action executeMethod, Func<bool> canExecuteMethod)
            : base(o => executeMethod(), o => canExecuteMethod())
        {
            if (executeMethod == null || canExecuteMethod == null)
            {
                throw new ArgumentNullException("executeMethod", "Neither the executeMethod nor the canExecuteMethod delegates can be null.");
            }
        }
    }

    /// <summary>
    /// A command whose parameter is cast to <typeparamref name="T"/>, which must be a reference
    /// type or a Nullable (a command parameter may be null).
    /// </summary>
    public class DelegateCommand<T> : DelegateCommandBase
    {
        public DelegateCommand(Action<T> executeMethod)
            : this(executeMethod, o => true)
        {
        }

        public DelegateCommand(Action<T> executeMethod, Func<T, bool> canExecuteMethod)
            : base(o => executeMethod((T)o), o => canExecuteMethod((T)o))
        {
            if (executeMethod == null || canExecuteMethod == null)
            {
                throw new ArgumentNullException("executeMethod", "Neither the executeMethod nor the canExecuteMethod delegates can be null.");
            }

            TypeInfo typeInfo = typeof(T).GetTypeInfo();
            if (typeInfo.IsValueType && (!typeInfo.IsGenericType || typeof(Nullable<>) != typeInfo.GetGenericTypeDefinition()))
            {
                throw new InvalidCastException("T for DelegateCommand<T> is not an object nor Nullable.");
            }
        }
    }
}
