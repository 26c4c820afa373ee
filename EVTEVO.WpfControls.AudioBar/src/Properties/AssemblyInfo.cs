using System.Windows;

// Default styles come from Themes/Generic.xaml in this assembly; there are no per-theme files.
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]
