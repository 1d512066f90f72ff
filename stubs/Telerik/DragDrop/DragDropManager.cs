// Stand-in for Telerik UI for WPF (Telerik.Windows.DragDrop.DragDropManager): written from ListBoxDragDropBehavior.cs, on top of WPF's own drag and drop.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Telerik.Windows.DragDrop
{
    /// <summary>
    /// Drag and drop through WPF's DragDrop. Pressing the left button on an element marked with
    /// <c>AllowCapturedDrag</c> (also while another element holds the mouse capture) and moving past
    /// the system drag distance raises DragInitialize from that element; when a handler sets its
    /// Data, the drag runs with a DragVisual beside the cursor.
    /// DragEnter, DragOver, DragLeave, Drop and GiveFeedback are WPF's events, handed to the
    /// handlers with Telerik-style arguments (drop targets need AllowDrop).
    /// </summary>
    public static class DragDropManager
    {
        public static readonly RoutedEvent DragInitializeEvent = EventManager.RegisterRoutedEvent(
            "DragInitialize", RoutingStrategy.Bubble, typeof(DragInitializeEventHandler), typeof(DragDropManager));

        public static readonly DependencyProperty AllowCapturedDragProperty = DependencyProperty.RegisterAttached(
            "AllowCapturedDrag", typeof(bool), typeof(DragDropManager), new PropertyMetadata(false, OnAllowCapturedDragChanged));

        /// <summary>The Telerik-style handlers added to each element, with the WPF handlers that call them.</summary>
        private static readonly ConditionalWeakTable<DependencyObject, List<KeyValuePair<Delegate, Delegate>>> Wrappers =
            new ConditionalWeakTable<DependencyObject, List<KeyValuePair<Delegate, Delegate>>>();

        /// <summary>The element the left button went down on, and where, until a drag starts or the button is released.</summary>
        private static UIElement _pressedElement;
        private static Point _pressedPoint;

        public static bool GetAllowCapturedDrag(DependencyObject obj)
        {
            return (bool)obj.GetValue(AllowCapturedDragProperty);
        }

        public static void SetAllowCapturedDrag(DependencyObject obj, bool value)
        {
            obj.SetValue(AllowCapturedDragProperty, value);
        }

        public static void AddDragInitializeHandler(DependencyObject target, DragInitializeEventHandler handler)
        {
            AsElement(target).AddHandler(DragInitializeEvent, handler);
        }

        public static void RemoveDragInitializeHandler(DependencyObject target, DragInitializeEventHandler handler)
        {
            AsElement(target).RemoveHandler(DragInitializeEvent, handler);
        }

        public static void AddGiveFeedbackHandler(DependencyObject target, GiveFeedbackEventHandler handler)
        {
            System.Windows.GiveFeedbackEventHandler wpfHandler = (sender, e) =>
            {
                var args = new GiveFeedbackEventArgs(e);
                handler(sender, args);
                e.Handled = args.Handled;
            };
            AddWrapper(target, handler, wpfHandler);
            System.Windows.DragDrop.AddGiveFeedbackHandler(target, wpfHandler);
        }

        public static void RemoveGiveFeedbackHandler(DependencyObject target, GiveFeedbackEventHandler handler)
        {
            RemoveWrapper<System.Windows.GiveFeedbackEventHandler>(target, handler, System.Windows.DragDrop.RemoveGiveFeedbackHandler);
        }

        public static void AddDropHandler(DependencyObject target, DragEventHandler handler)
        {
            System.Windows.DragDrop.AddDropHandler(target, Wrap(target, handler));
        }

        public static void RemoveDropHandler(DependencyObject target, DragEventHandler handler)
        {
            RemoveWrapper<System.Windows.DragEventHandler>(target, handler, System.Windows.DragDrop.RemoveDropHandler);
        }

        public static void AddDragEnterHandler(DependencyObject target, DragEventHandler handler)
        {
            System.Windows.DragDrop.AddDragEnterHandler(target, Wrap(target, handler));
        }

        public static void RemoveDragEnterHandler(DependencyObject target, DragEventHandler handler)
        {
            RemoveWrapper<System.Windows.DragEventHandler>(target, handler, System.Windows.DragDrop.RemoveDragEnterHandler);
        }

        public static void AddDragLeaveHandler(DependencyObject target, DragEventHandler handler)
        {
            System.Windows.DragDrop.AddDragLeaveHandler(target, Wrap(target, handler));
        }

        public static void RemoveDragLeaveHandler(DependencyObject target, DragEventHandler handler)
        {
            RemoveWrapper<System.Windows.DragEventHandler>(target, handler, System.Windows.DragDrop.RemoveDragLeaveHandler);
        }

        public static void AddDragOverHandler(DependencyObject target, DragEventHandler handler)
        {
            System.Windows.DragDrop.AddDragOverHandler(target, Wrap(target, handler));
        }

        public static void RemoveDragOverHandler(DependencyObject target, DragEventHandler handler)
        {
            RemoveWrapper<System.Windows.DragEventHandler>(target, handler, System.Windows.DragDrop.RemoveDragOverHandler);
        }

        private static UIElement AsElement(DependencyObject target)
        {
            UIElement element = target as UIElement;
            if (element == null)
            {
                throw new ArgumentException("Drag and drop handlers can only be added to a UIElement.", "target");
            }

            return element;
        }

        /// <summary>A WPF drag handler that calls the Telerik-style one and hands back its Effects.</summary>
        private static System.Windows.DragEventHandler Wrap(DependencyObject target, DragEventHandler handler)
        {
            System.Windows.DragEventHandler wpfHandler = (sender, e) =>
            {
                var args = new DragEventArgs(e);
                handler(sender, args);
                e.Effects = args.Effects;
                e.Handled = args.Handled;
            };
            AddWrapper(target, handler, wpfHandler);
            return wpfHandler;
        }

        private static void AddWrapper(DependencyObject target, Delegate handler, Delegate wpfHandler)
        {
            AsElement(target);
            Wrappers.GetOrCreateValue(target).Add(new KeyValuePair<Delegate, Delegate>(handler, wpfHandler));
        }

        /// <summary>
        /// Forgets the latest wrapper of the handler and takes it off the element with the WPF remove
        /// method; does nothing when there is none.
        /// </summary>
        private static void RemoveWrapper<TWpfHandler>(DependencyObject target, Delegate handler, Action<DependencyObject, TWpfHandler> removeWpfHandler)
            where TWpfHandler : Delegate
        {
            List<KeyValuePair<Delegate, Delegate>> list;
            if (!Wrappers.TryGetValue(target, out list))
            {
                return;
            }

            int index = list.FindLastIndex(p => p.Key.Equals(handler));
            if (index < 0)
            {
                return;
            }

            Delegate wpfHandler = list[index].Value;
            list.RemoveAt(index);
            removeWpfHandler(target, (TWpfHandler)wpfHandler);
        }

        /// <summary>
        /// In this stub, AllowCapturedDrag on its own makes an element draggable, by hooking its
        /// preview mouse events here. Telerik has a separate AllowDrag property that makes an
        /// element draggable. There, AllowCapturedDrag only extends dragging to elements that
        /// capture the mouse.
        /// </summary>
        private static void OnAllowCapturedDragChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            UIElement element = d as UIElement;
            if (element == null)
            {
                return;
            }

            element.PreviewMouseLeftButtonDown -= OnPreviewMouseLeftButtonDown;
            element.PreviewMouseMove -= OnPreviewMouseMove;
            element.PreviewMouseLeftButtonUp -= OnPreviewMouseLeftButtonUp;
            if (GetAllowCapturedDrag(element))
            {
                element.PreviewMouseLeftButtonDown += OnPreviewMouseLeftButtonDown;
                element.PreviewMouseMove += OnPreviewMouseMove;
                element.PreviewMouseLeftButtonUp += OnPreviewMouseLeftButtonUp;
            }
        }

        private static void OnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The event tunnels from the root, so the innermost draggable element is recorded last.
            _pressedElement = (UIElement)sender;
            _pressedPoint = e.GetPosition(_pressedElement);
        }

        private static void OnPreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            _pressedElement = null;
        }

        private static void OnPreviewMouseMove(object sender, MouseEventArgs e)
        {
            UIElement element = (UIElement)sender;
            if (element != _pressedElement)
            {
                return;
            }

            if (e.LeftButton != MouseButtonState.Pressed)
            {
                _pressedElement = null;
                return;
            }

            Point position = e.GetPosition(element);
            if (Math.Abs(position.X - _pressedPoint.X) < SystemParameters.MinimumHorizontalDragDistance
                && Math.Abs(position.Y - _pressedPoint.Y) < SystemParameters.MinimumVerticalDragDistance)
            {
                return;
            }

            _pressedElement = null;
            StartDrag(element, _pressedPoint);
        }

        private static void StartDrag(UIElement source, Point startPoint)
        {
            var args = new DragInitializeEventArgs(DragInitializeEvent, source) { RelativeStartPoint = startPoint };
            source.RaiseEvent(args);
            if (args.Data == null || args.AllowedEffects == DragDropEffects.None)
            {
                return;
            }

            DragPayload payload = args.Data as DragPayload;
            DataObject data = payload != null ? payload.DataObject : new DataObject(args.Data);
            Popup visualPopup = CreateVisualPopup(args.DragVisual);
            Vector visualOffset = args.DragVisualOffset - startPoint;
            System.Windows.GiveFeedbackEventHandler moveVisual = (sender, e) => MoveVisual(visualPopup, source, visualOffset);

            if (Mouse.Captured != null)
            {
                Mouse.Capture(null);
            }

            System.Windows.DragDrop.AddGiveFeedbackHandler(source, moveVisual);
            try
            {
                MoveVisual(visualPopup, source, visualOffset);
                System.Windows.DragDrop.DoDragDrop(source, data, args.AllowedEffects);
            }
            finally
            {
                System.Windows.DragDrop.RemoveGiveFeedbackHandler(source, moveVisual);
                if (visualPopup != null)
                {
                    visualPopup.IsOpen = false;
                    visualPopup.Child = null;
                }
            }
        }

        private static Popup CreateVisualPopup(object dragVisual)
        {
            if (dragVisual == null)
            {
                return null;
            }

            UIElement child = dragVisual as UIElement ?? new ContentPresenter { Content = dragVisual };
            return new Popup
            {
                Child = child,
                AllowsTransparency = true,
                IsHitTestVisible = false,
                Placement = PlacementMode.Absolute,
                IsOpen = true
            };
        }

        /// <summary>Puts the drag visual at the cursor plus the offset (the cursor is read from the system: WPF's mouse position is frozen while dragging).</summary>
        private static void MoveVisual(Popup popup, UIElement source, Vector offset)
        {
            PresentationSource presentation = PresentationSource.FromVisual(source);
            NativePoint cursor;
            if (popup == null || presentation == null || presentation.CompositionTarget == null || !GetCursorPos(out cursor))
            {
                return;
            }

            Point position = presentation.CompositionTarget.TransformFromDevice.Transform(new Point(cursor.X, cursor.Y)) + offset;
            popup.HorizontalOffset = position.X;
            popup.VerticalOffset = position.Y;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct NativePoint
        {
            public int X;
            public int Y;
        }

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool GetCursorPos(out NativePoint point);
    }
}
