/*
 * Holds the style being edited in one MEF-shared instance, so every part that imports the service
 * sees the same style and can listen for a switch. Assigning the instance already current raises
 * nothing. Any other assignment, null included, raises PropertyChanged with "Current".
 */
using System.ComponentModel;
using System.ComponentModel.Composition;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.Models;

namespace Pelrenor.PersonalISOGEN.ISOGENControlPanel.SharedComponents
{
    /// <summary>
    /// Holds the style being edited. Raises PropertyChanged("Current") when another style is made
    /// current.
    /// </summary>
    public interface ICurrentStyleService : INotifyPropertyChanged
    {
        IStyleModel Current { get; set; }
    }

    [Export(typeof(ICurrentStyleService))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class CurrentStyleService : ICurrentStyleService
    {
        private IStyleModel _current;

        public event PropertyChangedEventHandler PropertyChanged;

        public IStyleModel Current
        {
            get { return _current; }
            set
            {
                if (ReferenceEquals(value, _current))
                    return;
                _current = value;
                // The handler is copied to a local so that an unsubscribe between the null check
                // and the call cannot leave a null delegate to invoke.
                var handler = PropertyChanged;
                if (handler != null)
                    handler(this, new PropertyChangedEventArgs("Current"));
            }
        }
    }
}
