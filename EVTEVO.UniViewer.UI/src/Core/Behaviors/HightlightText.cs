/*
 * Highlights the current Keyword in the TextBlocks under a DataGrid's rows by rebuilding each
 * TextBlock's inlines, with matches on a yellow background, and collects the rows that contained a
 * match in RowsThatCanBeHighlighted. The behavior creates HighlightCommand on attach; running it
 * clears the list and walks the grid's visual tree. FindDataGridRow finds the rows, HighlightText
 * rewrites the text below each one, and the shared _canHighlight flag carries whether a match was
 * found back to the row walk.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using EVTEVO.UniViewer.UI.Core.Commands;
using EVTEVO.UniViewer.UI.Models;
using Microsoft.Xaml.Behaviors;

namespace EVTEVO.UniViewer.UI.Core.Behaviors
{
    public class HightlightText : Behavior<DataGrid>
    {
        public static readonly DependencyProperty HighlightCommandProperty =
            DependencyProperty.Register(nameof(HighlightCommand),
            typeof(ICommand), typeof(HightlightText),
            new FrameworkPropertyMetadata(null));

        public ICommand HighlightCommand
        {
            get => (ICommand)GetValue(HighlightCommandProperty);
            set => SetValue(HighlightCommandProperty, value);
        }

        public static readonly DependencyProperty KeywordProperty =
            DependencyProperty.Register(nameof(Keyword),
            typeof(string), typeof(HightlightText),
            new FrameworkPropertyMetadata(null));

        public string Keyword
        {
            get => (string)GetValue(KeywordProperty);
            set => SetValue(KeywordProperty, value);
        }

        public static readonly DependencyProperty RowsThatCanBeHighlightedProperty =
            DependencyProperty.Register(nameof(RowsThatCanBeHighlighted),
            typeof(List<DataGridRow>), typeof(HightlightText),
            new FrameworkPropertyMetadata(null));

        public List<DataGridRow> RowsThatCanBeHighlighted
        {
            get => (List<DataGridRow>)GetValue(RowsThatCanBeHighlightedProperty);
            set => SetValue(RowsThatCanBeHighlightedProperty, value);
        }

        private Regex _regex;
        private bool _canHighlight;

        protected override void OnAttached()
        {
            // The note passed to the command is not used; each run works from the current Keyword.
            HighlightCommand = new RelayCommand<SessionNotesBaseModel>(HighlightTextCommand);
            RowsThatCanBeHighlighted = new List<DataGridRow>();
        }

        public void HighlightTextCommand(SessionNotesBaseModel notes)
        {
            RowsThatCanBeHighlighted.Clear();
            FindDataGridRow(AssociatedObject);
        }

        public void FindDataGridRow(DependencyObject obj)
        {
            // Every call, recursive ones included, resets the flag, so at the check it reports
            // only matches from the HighlightText call just before.
            _canHighlight = false;
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
            {
                // The row test sits inside the child loop, so a row with n visual children is
                // processed n times and, on a match, added n times.
                if (obj is DataGridRow row)
                {
                    HighlightText(row);

                    if (_canHighlight)
                    {
                        RowsThatCanBeHighlighted.Add(row);
                    }
                }
                var child = VisualTreeHelper.GetChild(obj, i);
                FindDataGridRow(child);
            }
        }

        private void HighlightText(Object itx)
        {
            if (itx != null)
            {
                if (itx is TextBlock txt)
                {
                    // The escaped keyword is wrapped in a capturing group so Regex.Split keeps the
                    // matches in its output; matching ignores case.
                    _regex = new Regex("(" + Regex.Escape(Keyword) + ")", RegexOptions.IgnoreCase);
                    // An empty keyword restores the plain text as one inline, which removes
                    // earlier highlighting.
                    if (Keyword.Length == 0)
                    {
                        string str = txt.Text;
                        txt.Inlines.Clear();
                        txt.Inlines.Add(str);
                        return;
                    }

                    // Keyword ab on text xAby splits into x, Ab and y; Ab matches and gets the
                    // yellow Run, the others stay plain.
                    var subStrings = _regex.Split(txt.Text);
                    txt.Inlines.Clear();
                    foreach (var t in subStrings)
                    {
                        if (_regex.Match(t).Success)
                        {
                            var run = new Run(t) {Background = Brushes.Yellow};
                            txt.Inlines.Add(run);
                            _canHighlight = true;
                        }
                        else
                        {
                            txt.Inlines.Add(t);
                        }
                    }
                }
                else
                {
                    // Any other element is searched through its visual children, so TextBlocks at
                    // any depth under the row are reached.
                    var childLength = VisualTreeHelper.GetChildrenCount((DependencyObject)itx);

                    for (var i = 0; i < childLength; i++)
                    {
                        var visual = VisualTreeHelper.GetChild((DependencyObject)itx, i);
                        HighlightText(visual);
                    }
                }
            }
        }
    }
}
