/*
 * Binding converter that wraps a Category in a fresh CategoryTileViewModel resolved from the
 * service locator, and unwraps the view model back to its Category.
 */
namespace Pelrenor.PersonalISOGEN.ISOGENControlPanel.ViewModels
{
	using System;
	using System.Globalization;
	using System.Windows;
	using System.Windows.Data;

	using Pelrenor.PersonalISOGEN.ISOGENControlPanel.SharedComponents.Navigation;

	using Microsoft.Practices.ServiceLocation;

	[ValueConversion(typeof(Category), typeof(CategoryTileViewModel))]
	class CategoryToCategoryTileViewModelConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// A value that isn't a Category still yields a view model, with Category null.
			var category = value as Category;
			var viewModel = ServiceLocator.Current.GetInstance<CategoryTileViewModel>();
			viewModel.Category = category;
			return viewModel;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			var viewModel = value as CategoryTileViewModel;
			return viewModel == null ? null : viewModel.Category;
		}
	}
}
