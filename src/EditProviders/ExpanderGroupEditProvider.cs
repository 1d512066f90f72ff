/*
 * Acts as a catch-all group edit provider. It claims every option and every group, resolves its
 * view through the service locator, and gives the group's displayables to the view's own view
 * model. Search data is a SimpleSearchData built with fixed flags.
 */
using System;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.SharedComponents;
using Microsoft.Practices.ServiceLocation;
using System.Windows;
using System.Collections.ObjectModel;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.SharedComponents.Navigation;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.SharedComponents.Search;

namespace Pelrenor.PersonalISOGEN.ISOGENControlPanel.EditProviders
{
    [GenericOptionGroupEditProviderExport(Int32.MaxValue)] // This is the member creation index, must be the highest priority of all GEPs.
    class ExpanderGroupEditProvider : IGenericOptionGroupEditProvider
    {
        public FrameworkElement GetViewInstance( IDisplayGroup group )
        {
            var view = (FrameworkElement)ServiceLocator.Current.GetInstance( typeof( ExpanderGroupEditProviderView ) );
            // The view model comes from the view's DataContext, so the view must set it itself. If
            // it is null, the next line throws; if it is another type, this cast throws.
            var viewModel = (ExpanderGroupEditProviderViewModel)view.DataContext;
            viewModel.Options = new ObservableCollection<IDisplayable>(group.Displayables);
            return view;
        }

        public bool Supports( IDisplayable option )
        {
            return true;
        }

        public bool Supports( IDisplayGroup group )
        {
            return true;
        }

        public ISearchData GetSearchData( IDisplayGroup group )
        {
            return new SimpleSearchData( group, false, true );
        }
    }
}
