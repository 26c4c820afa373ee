using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using Caliburn.Micro;
using EVTEVO.Flex.Core.Config;
using EVTEVO.UniViewer.Core.Configuration;
using EVTEVO.UniViewer.UI.Controls;
using FolderBrowserDialog = System.Windows.Forms.FolderBrowserDialog;
using SaveFileDialog = System.Windows.Forms.SaveFileDialog;

namespace EVTEVO.UniViewer.UI.Core
{
    /// <summary>
    /// Shows view-model dialogs and windows through Caliburn, plus WinForms folder and save
    /// dialogs. It remembers the last save folder in user settings.
    /// </summary>
    public class DialogManager
    {
        private readonly IWindowManager _windowManager;
        private readonly IConfigProvider<UserSettings> _configProvider;
        private UserSettings _userSettings;

        public DialogManager(IWindowManager windowManager, IConfigProvider<UserSettings> configProvider)
        {
            _windowManager = windowManager;
            _configProvider = configProvider;
            // The settings are read once here. Later changes to the stored config made elsewhere
            // are not seen and are overwritten when the save dialog saves.
            _userSettings = _configProvider.GetConfig();
        }
        
        private T ShowDialog<T>(T dialogViewModel)
            where T : IScreen
        {
            IDictionary<string, object> settings = null; // null here uses default dialog window.
            // Blocks until the dialog closes, so the returned view model carries the user's
            // result.
            _windowManager.ShowDialog(dialogViewModel, null, settings);
            return dialogViewModel;
        }

        public T ShowDialog<T>(Action<T> initializeDialog = null)
            where T : IScreen
        {
            // IoC.Get<T> instead of new in case T has injected dependencies. 
            // This is where we get our logging dependency injection
            var dialogViewModel = IoC.Get<T>();
            if (initializeDialog != null)
            {
                initializeDialog(dialogViewModel);
            }

            return ShowDialog(dialogViewModel);
        }

        /// <summary>
        /// Shows a dialog box allowing the user to select a folder.
        /// </summary>
        /// <param name="fileName">initial path to select</param>
        /// <param name="showNewFolderButton">if true, shows a button allowing to create a new folder</param>
        /// <returns>The selected folder or null if not path was selected.</returns>
        public string ShowFolderBrowser(string fileName = null, bool showNewFolderButton = false)
        {
            using var dialog = new FolderBrowserDialog
            {
                SelectedPath = fileName,
                ShowNewFolderButton = showNewFolderButton
            };
            // Any result other than OK, including Cancel, gives null.
            return dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK
                ? dialog.SelectedPath
                : null;
        }

        /// <summary>
        /// Shows a dialog box allowing the user to select a file location.
        /// </summary>
        /// <param name="fileName">default name of the file (i.e. NW3_SESSION_RXX.jvs)</param>
        /// <param name="filter">filter for the dialog (i.e. "EVTEVO Segment files (*.jvs)|*.jvs")</param>
        /// <param name="initialDirectory">location to open the dialog</param>
        /// <param name="singleFile">true if selecting a file, false if selecting a folder.</param>
        public string ShowSaveFileDialog(string fileName, string filter, string initialDirectory, bool singleFile = false)
        {
            using var saveFileDialog = new SaveFileDialog
            {
                FileName = fileName,
                Filter = filter
            };
            // don't prompt for overwrite - we'll rename the save location since we're going to drop a file and folder each save 
            saveFileDialog.OverwritePrompt = false;
            saveFileDialog.InitialDirectory = initialDirectory;
            if (saveFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // saving the path makes it simpler to just hit next instead of trying to find where we last saved
                var dir = Path.GetDirectoryName(saveFileDialog.FileName);
                var fileNameOnly = Path.GetFileNameWithoutExtension(saveFileDialog.FileName);
                // count is the number of existing entries whose name contains the chosen base
                // name. A nonzero count gives a suffix of count + 1.
                var count = 0;
                // The folder is stored before the name is adjusted, on every OK, even when no
                // conflict exists.
                _userSettings.LastSavedSegmentDirectory = dir;
                _configProvider.SaveConfig(_userSettings);

                if (singleFile && File.Exists(saveFileDialog.FileName))
                {
                    // file name is something like NW3_SESSION_R02.jvs.
                    // Files that are from the same recording are named 
                    // NW3_SESSION_R02_START_STOP_ELAPSED_1.jvs etc for the number of files we want to export. 
                    // we will name the first one without the number as (NW3_SESSION_R02_START_STOP_ELAPSED.jvs), 
                    // then start appending numbers so keeping the original name plus the number
                    // shows the user it is derived from the same session, iteration, start, stop, and elapsed time.
                    count = Directory.GetFiles(dir)
                        .Count(file => file.Contains(fileNameOnly));
                }
                else if (!singleFile && Directory.Exists(dir))
                {
                    // we're saving in same manner, except we're making a folder not a file
                    count = Directory.GetDirectories(dir)
                        .Count(folder => folder.Contains(fileNameOnly));
                }

                // For example, with "rec.jvs" where two matching files exist, count is 2 and the
                // result is "dir\rec (3).jvs".
                var dirFileNameOnly = Path.Combine(dir, fileNameOnly);
                var ext = Path.GetExtension(saveFileDialog.FileName);

                // The returned path is not checked again, so a name like "rec (3).jvs" may still
                // exist already.
                return count == 0
                    ? saveFileDialog.FileName
                    : $"{dirFileNameOnly} ({count + 1}){ext}";
            }

            return null; // nothing was selected
        }

        /// <summary>
        /// Shows a modal dialog box and returns the selected option.
        /// </summary>
        /// <param name="message">The text to display in the box.</param>
        /// <param name="title">The text to display in the title bar of the message box.</param>
        /// <param name="options">The set of buttons to display in the box.</param>
        /// <returns>The selected option.</returns>
        public MessageBoxResponse ShowMessageBox(string message, string title = null,
                                          Controls.MessageBoxOptions options = Controls.MessageBoxOptions.Ok)
        {
            // Blocks until the box closes and returns the view model's Selection.
            return ShowDialog<MessageBoxViewModel>(dialog =>
            {
                dialog.DisplayName = title;
                dialog.Options = options;
                dialog.Message = message;
            }).Selection;
        }

        /// <summary>
        /// Not modal: returns right after the window is shown.
        /// </summary>
        public T ShowWindow<T>(T windowViewModel)
        {
            _windowManager.ShowWindow(windowViewModel);
            return windowViewModel;
        }

        public T ShowWindow<T>(Action<T> initialize = null)
        {
            // IoC.Get<T> instead of new in case T has injected dependencies. 
            // This is where we get our logging dependency injection
            var windowViewModel = IoC.Get<T>();
            if (initialize != null)
            {
                initialize(windowViewModel);
            }

            ShowWindow(windowViewModel);
            return windowViewModel;
        }
    }
}
