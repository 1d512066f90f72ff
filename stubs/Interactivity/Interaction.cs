// Stand-in for the Blend SDK (System.Windows.Interactivity.Interaction, BehaviorCollection): written from this project's callers.
using System.Collections.ObjectModel;

namespace System.Windows.Interactivity
{
    /// <summary>
    /// Holds the attached <c>Interaction.Behaviors</c> collection. In XAML:
    /// <c>&lt;i:Interaction.Behaviors&gt;&lt;local:SomeBehavior /&gt;&lt;/i:Interaction.Behaviors&gt;</c>.
    /// </summary>
    public static class Interaction
    {
        private static readonly DependencyProperty BehaviorsProperty = DependencyProperty.RegisterAttached(
            "ShadowBehaviors", typeof(BehaviorCollection), typeof(Interaction), new PropertyMetadata(null));

        /// <summary>The element's behaviours, created empty on first use.</summary>
        public static BehaviorCollection GetBehaviors(DependencyObject obj)
        {
            if (obj == null)
            {
                throw new ArgumentNullException("obj");
            }

            BehaviorCollection behaviors = (BehaviorCollection)obj.GetValue(BehaviorsProperty);
            if (behaviors == null)
            {
                behaviors = new BehaviorCollection(obj);
                obj.SetValue(BehaviorsProperty, behaviors);
            }

            return behaviors;
        }
    }

    /// <summary>
    /// The behaviours of one element: adding one attaches it to the element, removing one detaches it.
    /// </summary>
    public sealed class BehaviorCollection : Collection<Behavior>
    {
        /// <summary>
        /// The owner is fixed when this collection is created, unlike the Blend SDK, whose
        /// BehaviorCollection is a FreezableCollection that is itself attached to and detached from
        /// its element.
        /// </summary>
        private readonly DependencyObject _owner;

        internal BehaviorCollection(DependencyObject owner)
        {
            _owner = owner;
        }

        protected override void InsertItem(int index, Behavior item)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }

            if (Contains(item))
            {
                throw new InvalidOperationException("The behavior is in the collection already.");
            }

            base.InsertItem(index, item);
            item.Attach(_owner);
        }

        protected override void SetItem(int index, Behavior item)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }

            this[index].Detach();
            base.SetItem(index, item);
            item.Attach(_owner);
        }

        protected override void RemoveItem(int index)
        {
            this[index].Detach();
            base.RemoveItem(index);
        }

        protected override void ClearItems()
        {
            foreach (Behavior behavior in this)
            {
                behavior.Detach();
            }

            base.ClearItems();
        }
    }
}
