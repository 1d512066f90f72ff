using System;
using System.Windows.Controls;
using System.Windows.Interactivity;
using System.Windows.Threading;

namespace Pelrenor.PersonalISOGEN.ISOGENControlPanel.ViewModels
{
    /// <summary>
    /// Scrolls the selected item of a ListBox into view whenever the selection changes.
    /// Note that this uses ListBox because of the SelectionChanged event.
    /// To use it, override the Style and reference the behaviour there.
    /// </summary>
    public class ListBoxScrollSelectionIntoViewBehaviour : Behavior<ListBox>
    {
        protected override void OnAttached()
        {
            base.OnAttached();
            this.AssociatedObject.SelectionChanged += AssociatedObject_SelectionChanged;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            // Unsubscribing keeps the ListBox from holding this handler once the behaviour is
            // removed.
            this.AssociatedObject.SelectionChanged -= AssociatedObject_SelectionChanged;
        }

        private static void AssociatedObject_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var listBox = sender as ListBox;
            if (listBox == null)
            {
                return;
            }

            // The scroll is queued at ContextIdle rather than run inline, so it happens after the
            // selection change has finished and the list has laid out; the selected item is read
            // again then because it may have changed or become null meanwhile.
            var d = new Action(() => { var item = listBox.SelectedItem; if (item != null) listBox.ScrollIntoView(item); });
            listBox.Dispatcher.BeginInvoke(d, DispatcherPriority.ContextIdle);
        }
    }
}
