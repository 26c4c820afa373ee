/*
 * Picks a notes template by the item's runtime type. NW3SessionNotesModel gets
 * Nw3SessionNotesTemplate, JvlSessionNotesModel gets JvlSessionNotesTemplate, and anything else,
 * including null, falls back to the base selector.
 */
using System.Windows;
using System.Windows.Controls;
using EVTEVO.UniViewer.UI.Models;

namespace EVTEVO.UniViewer.UI.Core
{
    public class SessionTypeTemplateSelector : DataTemplateSelector
    {
        public DataTemplate Nw3SessionNotesTemplate { get; set; }
        public DataTemplate JvlSessionNotesTemplate { get; set; }
   
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            var template = item is NW3SessionNotesModel
                ? Nw3SessionNotesTemplate
                : item is JvlSessionNotesModel
                    ? JvlSessionNotesTemplate
                    : base.SelectTemplate(item, container);

            return template;
        }
    }
}
