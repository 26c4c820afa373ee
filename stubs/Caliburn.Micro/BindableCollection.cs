// Stands in for Caliburn.Micro's WPF package (a plain stand-in written from the program's callers).
namespace Caliburn.Micro;

using System.Collections.ObjectModel;

/// <summary>
/// An observable collection whose changes, and so its change notices, happen on the UI thread.
/// </summary>
public class BindableCollection<T> : ObservableCollection<T>
{
    protected override void InsertItem(int index, T item) => Execute.OnUIThread(() => base.InsertItem(index, item));

    protected override void SetItem(int index, T item) => Execute.OnUIThread(() => base.SetItem(index, item));

    protected override void RemoveItem(int index) => Execute.OnUIThread(() => base.RemoveItem(index));

    protected override void MoveItem(int oldIndex, int newIndex) => Execute.OnUIThread(() => base.MoveItem(oldIndex, newIndex));

    protected override void ClearItems() => Execute.OnUIThread(() => base.ClearItems());
}
