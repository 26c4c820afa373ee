// Stands in for Caliburn.Micro's WPF package (a plain stand-in written from the program's callers).
using System.Windows.Markup;

// Lets XAML write xmlns:cal="http://www.caliburnproject.org" for Message.Attach and View.Model.
[assembly: XmlnsDefinition("http://www.caliburnproject.org", "Caliburn.Micro")]
