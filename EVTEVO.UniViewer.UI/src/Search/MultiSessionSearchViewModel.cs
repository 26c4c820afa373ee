/*
 * Searches the sessions in a folder for a keyword and lists them by hit count, date or location.
 * FolderPath must be set before the view attaches, because OnViewAttached loads the folder's
 * sessions once and runs the first search. After that, setting Keyword re-runs Search over the
 * cached list, and changing SortFilter or ResultsDescending re-sorts the current results. Choosing
 * a result publishes a LaunchSession event on the UI thread that carries the keyword, then closes
 * the window.
 */
namespace EVTEVO.UniViewer.UI.Search;

using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Caliburn.Micro;
using EVTEVO.UniViewer.Core;
using EVTEVO.UniViewer.Core.Entities;
using Core;
using Core.Events;
using Models;

public class MultiSessionSearchViewModel : Screen
{
    private readonly MultiSessionSearchLoader _loader;
    private readonly IEventAggregator _eventAggregator;

    public MultiSessionSearchViewModel(MultiSessionSearchLoader loader, IEventAggregator eventAggregator)
    {
        _loader = loader;
        _eventAggregator = eventAggregator;
    }

    public string FolderPath { get; set; }

    // sorting filter
    private SortFilter _sortFilter;

    public SortFilter SortFilter
    {
        get => _sortFilter;
        set
        {
            _sortFilter = value;
            this.ReOrderResults();
            NotifyOfPropertyChange(nameof(SortFilter));
        }
    }

    private string _keyword;

    public string Keyword
    {
        get => _keyword;
        set
        {
            _keyword = value;
            // Keyword itself raises no change notice. Search notifies SearchResults through
            // ReOrderResults.
            this.Search();
        }
    }

    private string _descendingText;
    private string _ascendingText;
    public string AscendingDescendingText => ResultsDescending ? _descendingText : _ascendingText;

    private bool _resultsDescending;

    public bool ResultsDescending
    {
        get => _resultsDescending;
        set
        {
            _resultsDescending = value;
            this.ReOrderResults();
            NotifyOfPropertyChange(nameof(ResultsDescending));
            NotifyOfPropertyChange(nameof(AscendingDescendingText));
        }
    }

    public List<SessionSearchResult> SearchResults { get; set; }

    private List<SessionSearchDto> _allSessionsInFolder;

    public void Search()
    {
        var results = _allSessionsInFolder
                     .Select(sr =>
                     {
                         // Lower-casing both the text and the keyword makes the count
                         // case-insensitive.
                         var text = sr.TranscriptText.ToLower();
                         var hits = string.IsNullOrWhiteSpace(Keyword)
                             ? 0
                             : (text.Length - text.Replace(Keyword.ToLower(), string.Empty).Length) / Keyword.Length;
                         return new SessionSearchResult { Hits = hits, Result = sr };
                     })
                     .Where(sr => sr.Hits > 0 || string.IsNullOrWhiteSpace(Keyword));


        SearchResults = results.ToList();

        ReOrderResults();
    }

    public async Task LaunchSession(SessionSearchResult result)
    {
        await _eventAggregator.PublishOnUIThreadAsync(
                new LaunchSession { Session = result.Result, SearchTerm = Keyword });
        // Closes only after the publish has completed.
        this.CloseWindow();
    }

    public void ReOrderResults()
    {
        // Each branch sorts stably by one key in the chosen direction and replaces the list. A
        // SortFilter value outside the three cases throws.
        SearchResults = SortFilter switch
                        {
                            SortFilter.Relevance => ResultsDescending
                                ? SearchResults.OrderByDescending(r => r.Hits).ToList()
                                : SearchResults.OrderBy(r => r.Hits).ToList(),
                            SortFilter.Date => ResultsDescending
                                ? SearchResults.OrderByDescending(r => r.Result.StartTime).ToList()
                                : SearchResults.OrderBy(r => r.Result.StartTime).ToList(),
                            SortFilter.Location => ResultsDescending
                                ? SearchResults.OrderByDescending(r => r.Result.Location).ToList()
                                : SearchResults.OrderBy(r => r.Result.Location).ToList(),
                            _ => throw new System.NotImplementedException()
                        };
        NotifyOfPropertyChange(nameof(SearchResults));
    }

    public void DragWindow()
    {
        // DragMove requires the left mouse button to be down when it is called.
        Application.Current.Windows.Cast<Window>().FirstOrDefault(w => w.Name == "MultiSessionSearch").DragMove();
    }

    public void CloseWindow()
    {
        TryClose();
    }

    protected override void OnViewAttached(object view, object context)
    {
        base.OnViewAttached(view, context);

        // AscendingDescendingText shows the descending label while ResultsDescending is true.
        _ascendingText = "Lowest/Highest";
        _descendingText = "Highest/Lowest";

        // Sets the field rather than the property, so no re-sort runs before the results exist.
        // Results start highest first.
        _resultsDescending = true;
        _allSessionsInFolder = _loader.GetSearchableSessionsInFolder(FolderPath).ToList();
        this.Search();
    }
}
