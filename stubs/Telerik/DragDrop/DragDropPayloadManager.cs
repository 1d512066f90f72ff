// Stand-in for Telerik UI for WPF (Telerik.Windows.DragDrop.DragDropPayloadManager, IDragPayload): written from ListBoxDragDropBehavior.cs.
using System;
using System.Windows;

namespace Telerik.Windows.DragDrop
{
    /// <summary>Dragged data stored under format names.</summary>
    public interface IDragPayload
    {
        void SetData(string format, object data);
    }

    public static class DragDropPayloadManager
    {
        /// <summary>Returns an empty payload.</summary>
        /// <param name="dataConverter">Telerik's data converter; none is supported, so it must be null.</param>
        public static IDragPayload GeneratePayload(object dataConverter)
        {
            if (dataConverter != null)
            {
                throw new NotSupportedException("Data converters are not supported.");
            }

            return new DragPayload();
        }

        /// <summary>
        /// Returns the data stored under <paramref name="format"/> in a payload or in the data of a
        /// drag event, or null when there is none.
        /// </summary>
        public static object GetDataFromObject(object draggedData, string format)
        {
            DragPayload payload = draggedData as DragPayload;
            IDataObject data = payload != null ? payload.DataObject : draggedData as IDataObject;
            if (data == null || !data.GetDataPresent(format))
            {
                return null;
            }

            return data.GetData(format);
        }
    }

    /// <summary>A payload over WPF's DataObject, which is what WPF's drag and drop carries.</summary>
    internal sealed class DragPayload : IDragPayload
    {
        private readonly DataObject _dataObject = new DataObject();

        public DataObject DataObject
        {
            get { return _dataObject; }
        }

        public void SetData(string format, object data)
        {
            _dataObject.SetData(format, data);
        }
    }
}
