/*
 * View model exported through MEF that keeps the current-style and navigation-state services
 * passed to it and exposes no properties or commands of its own.
 */
using System.ComponentModel.Composition;
using System.Windows;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.SharedComponents;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.SharedComponents.Navigation;
using Microsoft.Practices.Prism.Mvvm;

namespace Pelrenor.PersonalISOGEN.ISOGENControlPanel.ViewModels
{
    [Export]
    class IsogenReportingViewModel : BindableBase
    {
        private readonly ICurrentStyleService _currentStyleService;
        private readonly INavigationStateService _navigationStateService;

        /// <summary>
        /// MEF calls this constructor and supplies both services when it builds the exported
        /// instance.
        /// </summary>
        [ImportingConstructor]
        public IsogenReportingViewModel(ICurrentStyleService currentStyleService, INavigationStateService navigationStateService)
        {
            _currentStyleService = currentStyleService;
            _navigationStateService = navigationStateService;
        }
    }
}
