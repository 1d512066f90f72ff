using System.Collections.Generic;
using System.Windows;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.SharedComponents.Navigation;
using Pelrenor.PersonalISOGEN.ISOGENControlPanel.SharedComponents.Search;

namespace Pelrenor.PersonalISOGEN.ISOGENControlPanel.SharedComponents
{
    /// <summary>
    /// Finds the views for items (options or display groups).
    /// </summary>
    public interface IViewLocator<T>
    {
        ISearchData GetSearchData(T item);

        IEnumerable<LocatedView<T>> GetViews(IEnumerable<T> items);
    }

    /// <summary>
    /// A view and the item it was made for.
    /// </summary>
    public class LocatedView<T>
    {
        public LocatedView(FrameworkElement view, T item)
        {
            View = view;
            Item = item;
        }

        public FrameworkElement View { get; private set; }

        public T Item { get; private set; }
    }

    /// <summary>
    /// Makes the editor of the options named in its export (<see cref="OptionEditProviderExportAttribute"/>).
    /// </summary>
    public interface IOptionEditProvider
    {
        FrameworkElement GetViewInstance(IDisplayable option);
    }

    /// <summary>
    /// A provider that decides by itself which options it handles.
    /// </summary>
    public interface IGenericEditProvider
    {
        bool Supports(IDisplayable option);
    }

    /// <summary>
    /// Makes the editor of any option it supports; exported with
    /// <see cref="GenericOptionEditProviderExportAttribute"/>.
    /// </summary>
    public interface IGenericOptionEditProvider : IOptionEditProvider, IGenericEditProvider
    {
    }

    /// <summary>
    /// Makes the view of a display group, and says how the group is searched.
    /// </summary>
    public interface IOptionGroupEditProvider
    {
        bool Supports(IDisplayGroup group);

        FrameworkElement GetViewInstance(IDisplayGroup group);

        /// <summary>Search data for the group, or null to let the caller build it.</summary>
        ISearchData GetSearchData(IDisplayGroup group);
    }

    /// <summary>
    /// A group provider that also decides about single options; exported with
    /// <see cref="GenericOptionGroupEditProviderExportAttribute"/>.
    /// </summary>
    public interface IGenericOptionGroupEditProvider : IOptionGroupEditProvider, IGenericEditProvider
    {
    }

    /// <summary>MEF metadata of <see cref="IOptionEditProvider"/> exports.</summary>
    public interface IOptionEditProviderMetadata
    {
        /// <summary>Ids of the options the provider edits.</summary>
        string[] PropertyNames { get; }
    }

    /// <summary>MEF metadata of <see cref="IGenericOptionEditProvider"/> exports.</summary>
    public interface IGenericOptionEditProviderMetadata
    {
        /// <summary>Lower values are asked first.</summary>
        int Priority { get; }
    }

    /// <summary>MEF metadata of <see cref="IOptionGroupEditProvider"/> exports.</summary>
    public interface IOptionGroupEditProviderMetadata
    {
        /// <summary>Lower values are asked first.</summary>
        int Priority { get; }

        /// <summary>Resource keys (in the provider's assembly) of text that search also matches.</summary>
        string[] SearchableText { get; }
    }
}
