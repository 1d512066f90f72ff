// Stand-in for Telerik UI for WPF (Telerik.Windows.DragDrop event args and handler delegates): written from ListBoxDragDropBehavior.cs.
using System;
using System.Windows;
using System.Windows.Input;

namespace Telerik.Windows.DragDrop
{
    public delegate void DragInitializeEventHandler(object sender, DragInitializeEventArgs e);

    public delegate void GiveFeedbackEventHandler(object sender, GiveFeedbackEventArgs e);

    public delegate void DragEventHandler(object sender, DragEventArgs e);

    /// <summary>
    /// Raised (bubbling) from the element the user starts to drag. A handler that wants the drag
    /// sets <see cref="Data"/>; the drag runs only when Data is set.
    /// </summary>
    public class DragInitializeEventArgs : RoutedEventArgs
    {
        public DragInitializeEventArgs(RoutedEvent routedEvent, object source)
            : base(routedEvent, source)
        {
            AllowedEffects = DragDropEffects.All;
        }

        /// <summary>Where the mouse went down, relative to the dragged element.</summary>
        public Point RelativeStartPoint { get; internal set; }

        public DragDropEffects AllowedEffects { get; set; }

        /// <summary>What is shown beside the cursor during the drag (an element, or content for one).</summary>
        public object DragVisual { get; set; }

        /// <summary>
        /// Where the visual's top left sits, relative to the dragged element at the start point;
        /// the visual keeps that place relative to the cursor during the drag.
        /// </summary>
        public Point DragVisualOffset { get; set; }

        /// <summary>The dragged data: an <see cref="IDragPayload"/> or any object.</summary>
        public object Data { get; set; }
    }

    /// <summary>Raised on the drag source while dragging, so that it can set the cursor.</summary>
    public class GiveFeedbackEventArgs : RoutedEventArgs
    {
        private readonly System.Windows.GiveFeedbackEventArgs _args;

        internal GiveFeedbackEventArgs(System.Windows.GiveFeedbackEventArgs args)
            : base(args.RoutedEvent, args.Source)
        {
            _args = args;
        }

        public DragDropEffects Effects
        {
            get { return _args.Effects; }
        }

        /// <summary>Shows this cursor instead of the default drag cursors.</summary>
        public void SetCursor(Cursor cursor)
        {
            _args.UseDefaultCursors = false;
            Mouse.SetCursor(cursor);
        }
    }

    /// <summary>Raised on drop targets; <see cref="Effects"/> is what the drop would do.</summary>
    public class DragEventArgs : RoutedEventArgs
    {
        private readonly System.Windows.DragEventArgs _args;

        internal DragEventArgs(System.Windows.DragEventArgs args)
            : base(args.RoutedEvent, args.Source)
        {
            _args = args;
            Effects = args.Effects;
        }

        /// <summary>The dragged data; read it with <see cref="DragDropPayloadManager.GetDataFromObject"/>.</summary>
        public object Data
        {
            get { return _args.Data; }
        }

        public DragDropEffects AllowedEffects
        {
            get { return _args.AllowedEffects; }
        }

        public DragDropEffects Effects { get; set; }

        public Point GetPosition(IInputElement relativeTo)
        {
            return _args.GetPosition(relativeTo);
        }
    }
}
