/*
 * View model for one category tile. It holds a Category, looks up the tile image in application
 * resources by the category's key, and exposes a command that makes a given group the selected
 * group in the shared navigation state.
 */
namespace Pelrenor.PersonalISOGEN.ISOGENControlPanel.ViewModels
{
	using System.ComponentModel.Composition;
	using System.Windows;
	using System.Windows.Input;

	using Pelrenor.PersonalISOGEN.ISOGENControlPanel.SharedComponents;
	using Pelrenor.PersonalISOGEN.ISOGENControlPanel.SharedComponents.Navigation;

	using Microsoft.Practices.Prism.Commands;
	using Microsoft.Practices.Prism.Mvvm;

	/// <summary>
	/// NonShared: each resolution yields a new instance, so every tile built by the converter gets
	/// its own view model and command.
	/// </summary>
	[Export]
	[PartCreationPolicy(CreationPolicy.NonShared)]
	internal class CategoryTileViewModel : BindableBase
	{
		private Category _category;
		private readonly INavigationStateService _navigationState;

		public Category Category
		{
			get { return _category; }
			set
			{
				if (_category != value)
				{
					_category = value;
					OnPropertyChanged(() => Category);
				}
			}
		}

		public object Image
		{
			get
			{
				// Requires Category to be set first, since its key is read. Yields null when no
				// resource has that key.
				return Application.Current.TryFindResource(_category.ImageResourceKey);
			}
		}

		public ICommand OpenDetailView { get; private set; }

		[ImportingConstructor]
		public CategoryTileViewModel(INavigationStateService navigationState)
		{
			_navigationState = navigationState;

			this.OpenDetailView = new DelegateCommand<object>(this.OnOpenDetailView);
		}

		private void OnOpenDetailView(object obj)
		{
			var group = obj as GroupBase;
			// Parameters that aren't a GroupBase are ignored. The group is assigned only if it is
			// a different instance, compared by reference and not by Equals, so clicking the
			// already selected group sets nothing.
			if ((group != null) && !ReferenceEquals(_navigationState.SelectedGroup, group))
			{
				_navigationState.SelectedGroup = group;
			}
		}
	}
}
