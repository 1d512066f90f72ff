// Stand-in for the Blend SDK (System.Windows.Interactivity.Behavior, Behavior<T>): written from this project's callers.
using System;
using System.Windows;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.microsoft.com/expression/2010/interactivity", "System.Windows.Interactivity")]

namespace System.Windows.Interactivity
{
    /// <summary>
    /// Extra behaviour attached to one element; added through <see cref="Interaction.GetBehaviors"/>.
    /// </summary>
    public abstract class Behavior : DependencyObject
    {
        private readonly Type _associatedType;

        internal Behavior(Type associatedType)
        {
            _associatedType = associatedType;
        }

        /// <summary>The element this behaviour is attached to, or null.</summary>
        protected DependencyObject AssociatedObjectCore { get; private set; }

        /// <exception cref="InvalidOperationException">
        /// The behaviour is attached to another element already, or the element is of the wrong type.
        /// </exception>
        public void Attach(DependencyObject dependencyObject)
        {
            if (dependencyObject == AssociatedObjectCore)
            {
                return;
            }

            if (AssociatedObjectCore != null)
            {
                throw new InvalidOperationException("A behavior can be attached to one element only.");
            }

            if (dependencyObject != null && !_associatedType.IsInstanceOfType(dependencyObject))
            {
                throw new InvalidOperationException(GetType().Name + " can only be attached to a " + _associatedType.Name + ".");
            }

            AssociatedObjectCore = dependencyObject;
            if (dependencyObject != null)
            {
                OnAttached();
            }
        }

        public void Detach()
        {
            if (AssociatedObjectCore != null)
            {
                OnDetaching();
                AssociatedObjectCore = null;
            }
        }

        /// <summary>Called once attached; AssociatedObject is set.</summary>
        protected virtual void OnAttached()
        {
        }

        /// <summary>Called before detaching; AssociatedObject is still set.</summary>
        protected virtual void OnDetaching()
        {
        }
    }

    /// <summary>A behaviour for elements of type <typeparamref name="T"/>.</summary>
    public abstract class Behavior<T> : Behavior where T : DependencyObject
    {
        protected Behavior()
            : base(typeof(T))
        {
        }

        protected T AssociatedObject
        {
            get { return (T)AssociatedObjectCore; }
        }
    }
}
