/*
 * Keeps the current theme in a static property. When the theme changes, every merged theme
 * resource dictionary reloads its source so styles follow the new value.
 */
namespace EVTEVO.UniViewer.UI;

using System.Windows;
using Core;

/// <summary>
/// Interaction logic for App.xaml
/// </summary>
public partial class App
{
    public App()
    {
        InitializeComponent();
    }

    public static Theme? Theme { get; set; }


    public static void ChangeTheme(Theme theme)
    {
        Theme = theme;

        foreach (var dictionary in Application.Current.Resources.MergedDictionaries)
        {
            // Only theme dictionaries are refreshed, and other merged dictionaries are left
            // untouched.
            if (dictionary is ThemeResourceDictionary themeResourceDictionary)
            {
                themeResourceDictionary.UpdateSource();
            }
        }
    }
}
