namespace Pelrenor.PersonalISOGEN.ISOGENControlPanel.Services
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.ComponentModel.Composition;
	using System.Windows;

	using Pelrenor.PersonalISOGEN.ISOGENControlPanel.Properties;
	using Pelrenor.PersonalISOGEN.ISOGENControlPanel.SharedComponents;
	using Pelrenor.PersonalISOGEN.ISOGENControlPanel.SharedComponents.Navigation;

	using Microsoft.Practices.Prism.Logging;
	using Category = Microsoft.Practices.Prism.Logging.Category;
	using Microsoft.Practices.ServiceLocation;

	/// <summary>
	/// Creates view instances for <see cref="IDisplayable"/> instances.
	/// </summary>
	[PartCreationPolicy(CreationPolicy.Shared)]
	[Export(typeof(IViewLocator<IDisplayable>))]
	internal class OptionViewLocator : IViewLocator<IDisplayable>
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="OptionViewLocator"/> class.
		/// </summary>
		public OptionViewLocator()
		{
			_specificOptionProviders = null;
			_genericOptionProviders = null;
		}

		/// <summary>
		/// MEF fills both provider lists after construction; with AllowRecomposition they can be
		/// replaced when catalogs change, so GetViews reads them fresh on each call.
		/// </summary>
		[ImportMany(AllowRecomposition = true)]
		private IEnumerable<Lazy<IOptionEditProvider, IOptionEditProviderMetadata>> _specificOptionProviders;

		[ImportMany(AllowRecomposition = true)]
		private IEnumerable<Lazy<IGenericOptionEditProvider, IGenericOptionEditProviderMetadata>> _genericOptionProviders;

		/// <summary>
		/// Gets the view location hints for the specified option.
		/// </summary>
		/// <param name="option">Option.</param>
		/// <returns>The view location hints.</returns>
		public SharedComponents.Search.ISearchData GetSearchData(IDisplayable option)
		{
			return null;
		}

		/// <summary>
		/// Gets the views according to the given option.
		/// </summary>
		/// <param name="options">The options.</param>
		/// <returns></returns>
		public IEnumerable<LocatedView<IDisplayable>> GetViews(IEnumerable<IDisplayable> options)
		{
			var views = new List<LocatedView<IDisplayable>>();

			foreach (var option in options)
			{
				// options whose descriptor is marked as not visible are skipped
				try
				{
					// Dynamic access lets any displayable item with a Descriptor.Visible member be
					// filtered without a shared interface; items lacking it fall through to the
					// catch and are treated as visible.
					dynamic obj = option.DisplayableItem;
					if (obj.Descriptor.Visible == false)
					{
						continue;
					}
				}
				catch (Microsoft.CSharp.RuntimeBinder.RuntimeBinderException)
				{
					// Don't care about this - It simply means no return value of the indexer
				}

				var viewFound = false;
				var viewCount = views.Count;

				// Every specific provider whose PropertyNames lists the option id is asked, so one
				// option can yield several views.
				foreach (var exportedProvider in _specificOptionProviders)
				{
					FrameworkElement viewInstance = null;

					try
					{
						if (exportedProvider.Metadata.PropertyNames.Contains(option.Id))
						{
							// Set before the call so a matching provider that returns null still
							// suppresses the generic fallback.
							viewFound = true;
							viewInstance = exportedProvider.Value.GetViewInstance(option);
						}
					}
					catch (Exception ex)
					{
						ILoggerFacade logger = ServiceLocator.Current.GetInstance<ILoggerFacade>();
						logger.Log(
							string.Format(
								Resources.UnexpectedExceptionThrown,
								this.GetType().Name,
								// A provider that failed to construct has no value to name.
								exportedProvider.IsValueCreated ? exportedProvider.Value.GetType() : typeof(IOptionEditProvider),
								ex.GetType().Name,
								ex.Message),
							Category.Debug,
							Priority.High);
						// A throwing provider clears the flag unless an earlier one gave a view, so a
						// later specific match or the generic fallback can still supply one.
						viewFound = views.Count > viewCount;
					}

					if (viewInstance != null)
					{
						views.Add(new LocatedView<IDisplayable>(viewInstance, option));
					}
				}

				// if there is a type specific view we don't need to look for a generic
				// view, because a generic view is only a fallback solution if no other
				// view could be found.
				if (!viewFound)
				{
					// Lower Priority values are tried first; the loop stops at the first generic
					// provider that returns a view.
					foreach (var exportedProvider in _genericOptionProviders.OrderBy(x => x.Metadata.Priority))
					{
						FrameworkElement viewInstance = null;

						try
						{
							if (exportedProvider.Value.Supports(option))
							{
								viewFound = true;
								viewInstance = exportedProvider.Value.GetViewInstance(option);
							}
						}
						catch (Exception ex)
						{
							ILoggerFacade logger = ServiceLocator.Current.GetInstance<ILoggerFacade>();
							logger.Log(
								string.Format(
									Resources.UnexpectedExceptionThrown,
									this.GetType(),
									(exportedProvider.IsValueCreated ? exportedProvider.Value.GetType() : typeof(IGenericOptionEditProvider)).Name,
									ex.GetType().Name,
									ex.Message),
								Category.Debug,
								Priority.High);
							viewFound = false;
						}

						if (viewInstance != null)
						{
							views.Add(new LocatedView<IDisplayable>(viewInstance, option));
							break;
						}
					}

					// Only reached when no provider produced a match; logged as a warning rather
					// than thrown so the remaining options still get views.
					if (!viewFound)
					{
						ILoggerFacade logger = ServiceLocator.Current.GetInstance<ILoggerFacade>();
						logger.Log(
							string.Format(Resources.ViewLocator_NoMatch, option),
							Category.Warn,
							Priority.High);
					}
				}
			}

			// Options with no view, or hidden ones, are simply absent, so the result may be
			// shorter than the input.
			return views;
		}
	}
}
