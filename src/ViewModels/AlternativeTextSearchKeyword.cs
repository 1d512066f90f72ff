/*
 * Matches an AlternativeText entry against the filter text in three steps. First the text is tried
 * as a whole number against the model's ISOGEN id, then as a case-insensitive substring of the
 * model's own text when it has any, and last as a substring of its default text.
 */
namespace Pelrenor.PersonalISOGEN.ISOGENControlPanel.ViewModels
{
	using Pelrenor.PersonalISOGEN.ISOGENControlPanel.Models;
	using Pelrenor.PersonalISOGEN.ISOGENControlPanel.SharedComponents.Navigation;
	using Pelrenor.PersonalISOGEN.ISOGENControlPanel.SharedComponents.Search;

	class AlternativeTextSearchKeyword : TextSearchKeyword
	{
		public AlternativeTextSearchKeyword()
			: base(Properties.Resources.ATextSearchKeywordName, "at:")
		{ }

		public override bool IsMatch(object target)
		{
			bool matched = false;

			var textOption = target as AlternativeText;
			// Any other target type, and null, never matches.
			if (textOption != null)
			{
				AText model = (AText)textOption.DisplayableItem;

				int id;
				// For filter "12", id 12 matches at once; otherwise the text checks still run, so
				// text containing "12" also matches.
				if (int.TryParse(FilterText, out id))
				{
					matched = (id == model.IsogenId);
				}

				if (!matched && model.HasText)
				{
					matched = model.Text.IndexOf(FilterText, System.StringComparison.OrdinalIgnoreCase) >= 0;
				}

				if (!matched)
				{
					matched = model.DefaultText.IndexOf(FilterText, System.StringComparison.OrdinalIgnoreCase) >= 0;
				}
			}

			return matched;
		}
	}
}
