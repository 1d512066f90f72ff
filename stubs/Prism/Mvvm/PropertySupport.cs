// Stand-in for Prism 5 (Microsoft.Practices.Prism.Mvvm.PropertySupport): written from this project's callers.
using System;
using System.Linq.Expressions;
using System.Reflection;

namespace Microsoft.Practices.Prism.Mvvm
{
    public static class PropertySupport
    {
        /// <summary>
        /// Returns the name of the instance property in <c>() => x.Property</c>.
        /// </summary>
        /// <exception cref="ArgumentNullException">The expression is null.</exception>
        /// <exception cref="ArgumentException">The body is not an instance property access.</exception>
        public static string ExtractPropertyName<T>(Expression<Func<T>> propertyExpression)
        {
            if (propertyExpression == null)
            {
                throw new ArgumentNullException("propertyExpression");
            }

            MemberExpression memberExpression = propertyExpression.Body as MemberExpression;
            if (memberExpression == null)
            {
                throw new ArgumentException("The expression is not a member access expression.", "propertyExpression");
            }

            PropertyInfo property = memberExpression.Member as PropertyInfo;
            if (property == null)
            {
                throw new ArgumentException("The member access expression does not access a property.", "propertyExpression");
            }

            MethodInfo getMethod = property.GetGetMethod(true);
            if (getMethod != null && getMethod.IsStatic)
            {
                throw new ArgumentException("The referenced property is a static property.", "propertyExpression");
            }

            return memberExpression.Member.Name;
        }
    }
}
