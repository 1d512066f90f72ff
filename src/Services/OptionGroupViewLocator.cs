namespace Pelrenor.PersonalISOGEN.ISOGENControlPanel.Services
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel.Composition;
	using System.Linq;
	using System.Windows;

	using Pelrenor.PersonalISOGEN.ISOGENControlPanel.Properties;
	using Pelrenor.PersonalISOGEN.ISOGENControlPanel.SharedComponents;
	using Pelrenor.PersonalISOGEN.ISOGENControlPanel.SharedComponents.Search;

	using Microsoft.Practices.Prism.Logging;
	using Microsoft.Practices.ServiceLocation;

	/// <summary>
	/// Creates view instances and search data for <see cref="IDisplayGroup"/> instances.
	/// </summary>
	[PartCreationPolicy(CreationPolicy.Shared)]
	[Export(typeof(IViewLocator<IDisplayGroup>))]
	internal class OptionGroupViewLocator : IViewLocator<IDisplayGroup>
	{
		/// <summary>
		/// MEF fills the providers after construction and may replace them when catalogs change.
		/// </summary>
		[ImportMany(AllowRecomposition = true)]
		private IEnumerable<Lazy<IOptionGroupEditProvider, IOptionGroupEditProviderMetadata>> _groupProviders = null;

		/// <summary>
		/// Gets the search data of the group from its provider, or, when the provider leaves it to
		/// the caller, from the group and the provider's searchable text.
		/// </summary>
		public ISearchData GetSearchData(IDisplayGroup group)
		{
			var provider = FindProvider(group);
			if (provider == null)
			{
				return new SimpleSearchData(group, true, true);
			}

			return provider.Value.GetSearchData(group) ?? new OptionGroupSearchData(group, provider, true);
		}

		/// <summary>
		/// Gets one view per group; a group without a view is logged and left out.
		/// </summary>
		public IEnumerable<LocatedView<IDisplayGroup>> GetViews(IEnumerable<IDisplayGroup> groups)
		{
			var views = new List<LocatedView<IDisplayGroup>>();

			foreach (var group in groups)
			{
				FrameworkElement viewInstance = null;
				var provider = FindProvider(group);

				try
				{
					if (provider != null)
					{
						viewInstance = provider.Value.GetViewInstance(group);
					}
				}
				catch (Exception ex)
				{
					ILoggerFacade logger = ServiceLocator.Current.GetInstance<ILoggerFacade>();
					logger.Log(
						string.Format(
							Resources.UnexpectedExceptionThrown,
							this.GetType().Name,
							provider.Value.GetType().Name,
							ex.GetType().Name,
							ex.Message),
						Category.Debug,
						Priority.High);
				}

				if (viewInstance != null)
				{
					views.Add(new LocatedView<IDisplayGroup>(viewInstance, group));
				}
				else
				{
					ILoggerFacade logger = ServiceLocator.Current.GetInstance<ILoggerFacade>();
					logger.Log(string.Format(Resources.ViewLocator_NoMatch, group.DisplayName), Category.Warn, Priority.High);
				}
			}

			return views;
		}

		/// <summary>
		/// Lower Priority values are asked first; the first provider that supports the group wins.
		/// </summary>
		private Lazy<IOptionGroupEditProvider, IOptionGroupEditProviderMetadata> FindProvider(IDisplayGroup group)
		{
			return _groupProviders.OrderBy(x => x.Metadata.Priority).FirstOrDefault(x => x.Value.Supports(group));
		}
	}
}
