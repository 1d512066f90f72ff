/*
 * Pages through the messages held by IMessageReporterService one at a time, highest Level first.
 * Each change to the service's message collection, and each command, calls UpdateDisplay. That
 * re-raises every displayed property and the CanExecute state of all four commands. The position
 * is kept as a raw index that is clamped back to 0 whenever it falls outside the current count.
 */
namespace Pelrenor.PersonalISOGEN.ISOGENControlPanel.ViewModels
{
    using Pelrenor.PersonalISOGEN.ISOGENControlPanel.SharedComponents;
    using Microsoft.Practices.Prism.Commands;
    using Microsoft.Practices.Prism.Mvvm;
    using System.Collections.ObjectModel;
    using System.ComponentModel.Composition;
    using System.Linq;
    using System.Windows.Input;

    /// <summary>
    /// NonShared means every import gets its own instance, so each ribbon keeps its own position.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    internal class MessageRibbonViewModel : BindableBase
    {
        private readonly IMessageReporterService _messageService;
        private int _currentMessageIndex;

        public ICommand NextMessage { get; private set; }
        public ICommand PreviousMessage { get; private set; }
        public ICommand RemoveMessage { get; private set; }
        public ICommand ToggleMessageInformation { get; private set; }

        public int MessageCount
        {
            get { return _messageService.Messages.Count; }
        }

        public IMessage CurrentMessage
        {
            get
            {
                if (this.MessageCount == 0)
                {
                    return null;
                }

                return this.OrderedMessages[this.CurrentMessageIndex];
            }
        }

        public bool ShowMessageInformation { get; private set; }

        public int CurrentMessageNumber
        {
            get { return this.CurrentMessageIndex + 1; }
        }

        private int CurrentMessageIndex
        {
            get
            {
                // Clamping resets rather than moving to the last message: with 3 messages at index
                // 2, removing one leaves a count of 2, and the next read returns index 0.
                if (_currentMessageIndex < 0 || _currentMessageIndex >= this.MessageCount)
                {
                    _currentMessageIndex = 0;
                }

                return _currentMessageIndex;
            }
        }

        private ReadOnlyCollection<IMessage> OrderedMessages
        {
            get
            {
                // A fresh sorted copy is built on every access, so the index always refers to the
                // current ordering.
                return new ReadOnlyCollection<IMessage>(_messageService.Messages.OrderByDescending(x => x.Level).ToArray());
            }
        }

        [ImportingConstructor]
        public MessageRibbonViewModel(IMessageReporterService messageService)
        {
            _messageService = messageService;
            _currentMessageIndex = 0;

            _messageService.Messages.CollectionChanged +=
                delegate { this.UpdateDisplay(); };

            // The can-execute checks use the raw field: at index 1 of 3 messages Next is enabled
            // (2 < 3), and at index 2 it is not.
            this.NextMessage = new DelegateCommand(
                () => { _currentMessageIndex++; this.UpdateDisplay(); },
                () => { return _currentMessageIndex + 1 < this.MessageCount; });

            this.PreviousMessage = new DelegateCommand(
                () => { _currentMessageIndex--; this.UpdateDisplay(); },
                () => { return _currentMessageIndex - 1 >= 0; });

            // Removes the message at the shown position and keeps the index, so the following
            // message moves into view, or the position returns to 0 if the last one was removed.
            this.RemoveMessage = new DelegateCommand(
                () => { _messageService.RemoveMessage(this.CurrentMessage); this.UpdateDisplay(); },
                () => { return this.MessageCount > 0; });

            this.ToggleMessageInformation = new DelegateCommand(
                () => { this.DoToggleMessageInformation(); },
                () => { return this.CurrentMessage != null && this.CurrentMessage.HasInformation; });

            // Raises the initial state once the commands exist; UpdateDisplay casts all four
            // commands, so it must run after they are assigned.
            this.UpdateDisplay();
        }

        private void UpdateDisplay()
        {
            // Current Message
            this.OnPropertyChanged(() => this.CurrentMessage);
            this.OnPropertyChanged(() => this.CurrentMessageNumber);

            // Totals
            this.OnPropertyChanged(() => this.MessageCount);

            // Toggle Message Information
            this.OnPropertyChanged(() => this.ShowMessageInformation);

            // commands
            ((DelegateCommandBase)this.NextMessage).RaiseCanExecuteChanged();
            ((DelegateCommandBase)this.PreviousMessage).RaiseCanExecuteChanged();
            ((DelegateCommandBase)this.RemoveMessage).RaiseCanExecuteChanged();
            ((DelegateCommandBase)this.ToggleMessageInformation).RaiseCanExecuteChanged();
        }

        private void DoToggleMessageInformation()
        {
            this.ShowMessageInformation = !this.ShowMessageInformation;
            this.OnPropertyChanged(() => this.ShowMessageInformation);
        }
    }
}
