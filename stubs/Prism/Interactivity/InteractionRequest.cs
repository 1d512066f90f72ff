// Stand-in for Prism 5 (Microsoft.Practices.Prism.Interactivity.InteractionRequest): written from this project's callers.
using System;

namespace Microsoft.Practices.Prism.Interactivity.InteractionRequest
{
    /// <summary>What a view model asks the view to show: a title and some content.</summary>
    public interface INotification
    {
        string Title { get; set; }

        object Content { get; set; }
    }

    /// <summary>A notification the user answers yes or no.</summary>
    public interface IConfirmation : INotification
    {
        bool Confirmed { get; set; }
    }

    public class Notification : INotification
    {
        public string Title { get; set; }

        public object Content { get; set; }
    }

    public class Confirmation : Notification, IConfirmation
    {
        public bool Confirmed { get; set; }
    }

    /// <summary>
    /// Data of <see cref="IInteractionRequest.Raised"/>: the notification, and the callback the
    /// handler calls when the interaction is over.
    /// </summary>
    public class InteractionRequestedEventArgs : EventArgs
    {
        public InteractionRequestedEventArgs(INotification context, Action callback)
        {
            Context = context;
            Callback = callback;
        }

        public INotification Context { get; private set; }

        public Action Callback { get; private set; }
    }

    /// <summary>A request a view handles (for instance by showing a dialog).</summary>
    public interface IInteractionRequest
    {
        event EventHandler<InteractionRequestedEventArgs> Raised;
    }

    /// <summary>
    /// Raising it hands the context to the view's handler, which fills in the answer (such as
    /// <see cref="IConfirmation.Confirmed"/>) and then calls the callback with the context.
    /// </summary>
    public class InteractionRequest<T> : IInteractionRequest
        where T : INotification
    {
        public event EventHandler<InteractionRequestedEventArgs> Raised;

        public void Raise(T context)
        {
            Raise(context, c => { });
        }

        public void Raise(T context, Action<T> callback)
        {
            EventHandler<InteractionRequestedEventArgs> handler = Raised;
            if (handler != null)
            {
                handler(this, new InteractionRequestedEventArgs(context, () => { if (callback != null) callback(context); }));
            }
        }
    }
}
