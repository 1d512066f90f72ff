// Stand-in for the Pelrenor UX WPF Toolkit (home menu items): written from this project's callers.
namespace Pelrenor.UX.WPF.Toolkit
{
    using System.Collections.ObjectModel;
    using System.Windows.Input;

    /// <summary>
    /// The items of a Home menu or of one of its submenus.
    /// </summary>
    public class UxtHomeMenuItems : ObservableCollection<UxtHomeMenuItem>
    {
    }

    /// <summary>
    /// One entry of the Home menu: a command, a submenu host (items, no command) or a separator.
    /// </summary>
    public class UxtHomeMenuItem
    {
        private readonly UxtHomeMenuItems _items = new UxtHomeMenuItems();

        public string Text { get; set; }

        public ICommand Command { get; set; }

        public object CommandParameter { get; set; }

        public bool IsSeparator { get; set; }

        public UxtHomeMenuItems Items
        {
            get { return _items; }
        }
    }
}
