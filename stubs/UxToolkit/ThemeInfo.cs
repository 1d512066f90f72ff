// Stand-in for the Pelrenor UX WPF Toolkit: written from this project's callers.
using System.Windows;

// Themes/Generic.xaml holds the default template of UxtWindowContent.
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]
