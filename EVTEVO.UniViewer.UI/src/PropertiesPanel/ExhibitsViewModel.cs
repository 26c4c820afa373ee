/*
 * Lists the extra files for the open file and launches the one the user picks, by click or by
 * Return. The selected name is resolved against an ExtraFiles folder named after the current file
 * when that folder exists, or against the current file's directory otherwise. The file is started
 * only if the resolved path stays inside that folder.
 */
using Caliburn.Micro;
using EVTEVO.UniViewer.UI.Core;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;

namespace EVTEVO.UniViewer.UI.PropertiesPanel
{
    public class ExhibitsViewModel : Screen
    {
        private readonly UniViewerState _state;
        private List<string> _additionalFiles;

        public ExhibitsViewModel(UniViewerState state)
        {
            _state = state;
        }

        public List<string> AdditionalFiles
        {
            get => _additionalFiles;
            set
            {
                _additionalFiles = value;
                NotifyOfPropertyChange(nameof(AdditionalFiles));
            }
        }

        public string SelectedItem { get; set; }

        public void FileClicked()
        {
            if (SelectedItem != null)
            {
                var fileDir = Path.GetDirectoryName(_state.CurrentFilePath);
                var base_filename = Path.GetFileNameWithoutExtension(_state.CurrentFilePath);

                string folder;
                // Example: for C:\x\rec.dat the code checks C:\x\rec\ExtraFiles first and falls
                // back to C:\x.
                if (Directory.Exists(Path.Combine(fileDir, base_filename, "ExtraFiles")))
                {
                    folder = Path.Combine(fileDir, base_filename, "ExtraFiles");
                }
                else
                {
                    folder = fileDir;
                }
                var filepath = Path.Combine(folder, SelectedItem);
                // A name such as ..\other.txt resolves outside the folder, so nothing is started.
                if (!IsInsideFolder(folder, filepath))
                {
                    return;
                }
                Process.Start(filepath);
            }
        }

        /// <summary>
        /// Adds a trailing separator to the full folder path so that a sibling like C:\x2 doesn't
        /// match the root C:\x\. An empty folder counts as the working directory, and the
        /// comparison ignores case.
        /// </summary>
        private static bool IsInsideFolder(string folder, string path)
        {
            var root = Path.GetFullPath(string.IsNullOrEmpty(folder) ? "." : folder)
                .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            return Path.GetFullPath(path).StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

        public void FileSelected(ActionExecutionContext context)
        {
            if (context.EventArgs is KeyEventArgs args && args.Key == Key.Return)
            {
                FileClicked();
            }
        }
    }
}
