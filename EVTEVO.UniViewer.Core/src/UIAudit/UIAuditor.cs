/*
 * Records a user's interactions with an application window through UI Automation events and saves
 * them as a script in a JSON file. StartThread loads earlier scripts, adds one for this session,
 * finds the window and registers handlers. Each handler turns an event into a UIAuditCommand and
 * passes it to LogCommandWithChecks, which, under a lock, filters and reorders it against the
 * shared command list before storing and logging it. OpenFileHandler replaces the commands
 * recorded during a file dialog with a fixed sequence. StopThread attaches the command list to the
 * session's script and rewrites the whole file.
 */
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Automation;

namespace EVTEVO.UniViewer.Core.UIAudit
{
    public class UIAuditor
    {
        /// <summary>
        /// LoadScripts reads this path and StopThread overwrites it, so scripts from earlier
        /// sessions accumulate in the same file.
        /// </summary>
        private const String _jsonAddress = "C:/ProgramData/EVTEVO/UniversalViewer/log/UniViewerScripts.json";
        private readonly ILogger _logger;
        /// <summary>
        /// StartThread fills this with properties and the scroll pattern, and AddEventHandlers
        /// activates it, so event senders carry the cached values the handlers read through Cached.
        /// </summary>
        private readonly CacheRequest _cacheRequest = new CacheRequest();
        /// <summary>
        /// Holds every command that passed the checks, in recorded order. It is read and changed
        /// while _commandsLock is held, and StopThread hands it to the latest script.
        /// </summary>
        private readonly List<UIAuditCommand> _commands = new List<UIAuditCommand>();
        private readonly Object _commandsLock = new Object();
        private AutomationElement _applicationWindow;
        private List<UIAuditScript> _scripts;
        /// <summary>
        /// Time of the last command removed by CheckForFileDialogDump; later commands within 200
        /// ticks of it are dropped as well.
        /// </summary>
        private DateTime _fileDialogDumpTime;
        /// <summary>
        /// OpenFileHandler sets this while it rewrites the list, and LogCommandWithChecks spins on
        /// it before taking the lock.
        /// </summary>
        private Boolean _pauseLogCommand;

        public UIAuditor(ILogger<UIAuditor> logger)
        {
            _logger = logger;
        }

        private void ExpandCollapseHandler(Object sender, AutomationPropertyChangedEventArgs e)
        {
            AutomationElement source = (AutomationElement)sender;
            ExpandCollapseState expandCollapseState = (ExpandCollapseState)e.NewValue;
            // Only the Collapsed and Expanded states produce a command; other states such as
            // PartiallyExpanded or LeafNode are ignored.
            if (expandCollapseState == ExpandCollapseState.Collapsed)
                LogCommandWithChecks(new UIAuditCommand
                {
                    Executed = DateTime.Now,
                    ControlAutoID = source.Cached.AutomationId,
                    ControlName = source.Cached.Name,
                    ControlPattern = ControlPatternType.Collapse,
                    Value = String.Empty
                });
            if (expandCollapseState == ExpandCollapseState.Expanded)
                LogCommandWithChecks(new UIAuditCommand
                {
                    Executed = DateTime.Now,
                    ControlAutoID = source.Cached.AutomationId,
                    ControlName = source.Cached.Name,
                    ControlPattern = ControlPatternType.Expand,
                    Value = String.Empty
                });
        }

        private void InvokeHandler(Object sender, AutomationEventArgs e)
        {
            AutomationElement source = (AutomationElement)sender;
            LogCommandWithChecks(new UIAuditCommand
            {
                Executed = DateTime.Now,
                ControlAutoID = source.Cached.AutomationId,
                ControlName = source.Cached.Name,
                ControlPattern = ControlPatternType.Invoke,
                Value = String.Empty
            });
        }

        /// <summary>
        /// Another top-level window named "EVTEVO" that is not the main window gets the same
        /// handlers, queued on the thread pool rather than registered inside this event callback.
        /// </summary>
        private void NewWindowHandler(Object sender, AutomationEventArgs e)
        {
            AutomationElement activatedControl = (AutomationElement)sender;
            if (activatedControl.Cached.Name == "EVTEVO")
                if (activatedControl.Cached.AutomationId != _applicationWindow.Current.AutomationId)
                    ThreadPool.QueueUserWorkItem(state => AddEventHandlers(activatedControl));
        }

        private void RangeValueHandler(Object sender, AutomationPropertyChangedEventArgs e)
        {
            AutomationElement source = (AutomationElement)sender;
            // Only sliders are recorded, with the new value written as a Double string, for
            // example "42.5".
            if (source.Cached.ControlType == ControlType.Slider)
                LogCommandWithChecks(new UIAuditCommand
                {
                    Executed = DateTime.Now,
                    ControlAutoID = source.Cached.AutomationId,
                    ControlName = source.Cached.Name,
                    ControlPattern = ControlPatternType.RangeValue,
                    Value = ((Double)e.NewValue).ToString()
                });
        }

        private void ScrollHandler(Object sender, AutomationPropertyChangedEventArgs e)
        {
            AutomationElement source = (AutomationElement)sender;
            if (source.Cached.ControlType == ControlType.ScrollBar)
            {
                ScrollPattern scrollPattern = (ScrollPattern)source.GetCachedPattern(ScrollPattern.Pattern);
                Double horizontalScrollPercent = scrollPattern.Cached.HorizontalScrollPercent;
                Double verticalScrollPercent = scrollPattern.Cached.VerticalScrollPercent;
                // Both percents are packed into one number: the horizontal percent times 100,
                // truncated, plus the vertical percent divided by 100. For horizontal 25 and
                // vertical 40 this gives 2500 + 0.4, written as "2500.4".
                LogCommandWithChecks(new UIAuditCommand
                {
                    Executed = DateTime.Now,
                    ControlAutoID = source.Cached.AutomationId,
                    ControlName = source.Cached.Name,
                    ControlPattern = ControlPatternType.Scroll,
                    Value = ((Int32)(horizontalScrollPercent * 100) +
                        verticalScrollPercent / 100).ToString()
                });
            }
        }

        private void SelectHandler(Object sender, AutomationEventArgs e)
        {
            AutomationElement source = (AutomationElement)sender;
            // All three selection events come here and are recorded as Select, whether the item
            // was added, removed or selected. CheckForRepeat later drops a Select that directly
            // follows a Select on the same control.
            if (source.Cached.ControlType == ControlType.DataItem ||
                source.Cached.ControlType == ControlType.ListItem ||
                source.Cached.ControlType == ControlType.TabItem ||
                source.Cached.ControlType == ControlType.Custom)
                if ((Boolean)source.GetCachedPropertyValue(AutomationElement.IsSelectionItemPatternAvailableProperty))
                    LogCommandWithChecks(new UIAuditCommand
                    {
                        Executed = DateTime.Now,
                        ControlAutoID = source.Cached.AutomationId,
                        ControlName = source.Cached.Name,
                        ControlPattern = ControlPatternType.Select,
                        Value = String.Empty
                    });
        }

        private void ToggleHandler(Object sender, AutomationPropertyChangedEventArgs e)
        {
            // Toggle events are recorded only when the raising thread has no WPF Dispatcher;
            // events arriving on a thread that has one are ignored.
            if (System.Windows.Threading.Dispatcher.FromThread(Thread.CurrentThread) == null)
            {
                AutomationElement source = (AutomationElement)sender;
                // The toggle state is logged as its integer value, so Off, On and Indeterminate
                // become "0", "1" and "2".
                if (source.Cached.ControlType == ControlType.Button ||
                    source.Cached.ControlType == ControlType.CheckBox)
                    LogCommandWithChecks(new UIAuditCommand
                    {
                        Executed = DateTime.Now,
                        ControlAutoID = source.Cached.AutomationId,
                        ControlName = source.Cached.Name,
                        ControlPattern = ControlPatternType.Toggle,
                        Value = ((Int32)e.NewValue).ToString()
                    });
            }
        }

        private void ValueChangeHandler(Object sender, AutomationPropertyChangedEventArgs e)
        {
            AutomationElement source = (AutomationElement)sender;
            String value = (String)e.NewValue;
            // Only Edit, Spinner and ComboBox controls are recorded, with the new text stored
            // unchanged in Value.
            if (source.Cached.ControlType == ControlType.Edit ||
                source.Cached.ControlType == ControlType.Spinner ||
                source.Cached.ControlType == ControlType.ComboBox)
                LogCommandWithChecks(new UIAuditCommand
                {
                    Executed = DateTime.Now,
                    ControlAutoID = source.Cached.AutomationId,
                    ControlName = source.Cached.Name,
                    ControlPattern = ControlPatternType.Value,
                    Value = value
                });
        }

        private void AddEventHandlers(AutomationElement applicationWindow)
        {
            // Handlers are registered while the cache request is active, so each sender arrives
            // with the properties added in StartThread already cached.
            using (_cacheRequest.Activate())
            {
                Automation.AddAutomationPropertyChangedEventHandler(applicationWindow,
                    TreeScope.Descendants, ValueChangeHandler, ValuePattern.ValueProperty);
                Automation.AddAutomationPropertyChangedEventHandler(applicationWindow,
                    TreeScope.Descendants, ToggleHandler, TogglePattern.ToggleStateProperty);
                Automation.AddAutomationPropertyChangedEventHandler(applicationWindow,
                    TreeScope.Descendants, ExpandCollapseHandler, ExpandCollapsePattern.ExpandCollapseStateProperty);
                Automation.AddAutomationPropertyChangedEventHandler(applicationWindow,
                    TreeScope.Descendants, ScrollHandler, ScrollPattern.HorizontalScrollPercentProperty,
                                                          ScrollPattern.VerticalScrollPercentProperty);
                Automation.AddAutomationPropertyChangedEventHandler(applicationWindow,
                    TreeScope.Descendants, RangeValueHandler, RangeValuePattern.ValueProperty);

                Automation.AddAutomationEventHandler(InvokePattern.InvokedEvent, applicationWindow, TreeScope.Descendants, InvokeHandler);
                
                Automation.AddAutomationEventHandler(SelectionItemPattern.ElementAddedToSelectionEvent, applicationWindow, TreeScope.Descendants, SelectHandler);
                Automation.AddAutomationEventHandler(SelectionItemPattern.ElementRemovedFromSelectionEvent, applicationWindow, TreeScope.Descendants, SelectHandler);
                Automation.AddAutomationEventHandler(SelectionItemPattern.ElementSelectedEvent, applicationWindow, TreeScope.Descendants, SelectHandler);

                // Only the main window registers the window-opened handler on the desktop root.
                // Windows added through NewWindowHandler get every other handler, but
                // NewWindowHandler itself is registered once.
                if (applicationWindow == _applicationWindow)
                    Automation.AddAutomationEventHandler(WindowPattern.WindowOpenedEvent, AutomationElement.RootElement, TreeScope.Children, NewWindowHandler);
            }
        }

        /// <summary>
        /// Returns false to drop a command that arrives within 200 ticks (20 microseconds) of the
        /// previous one; it also removes that previous command and remembers its time. For example,
        /// with the last command at tick T, a command at T+100 removes it and is dropped. One at
        /// T+150 is then dropped too, because it is within 200 ticks of T. The list must be
        /// non-empty.
        /// </summary>
        private Boolean CheckForFileDialogDump(UIAuditCommand command)
        {
            if (command.Executed.Ticks - _commands.Last().Executed.Ticks < 200)
            {
                _fileDialogDumpTime = _commands.Last().Executed;
                _commands.RemoveAt(_commands.Count - 1);
                return false;
            }
            else
                if ((command.Executed.Ticks - _fileDialogDumpTime.Ticks) < 200)
                    return false;
                else
                    return true;
        }

        /// <summary>
        /// Returns false to drop a command. It drops the same command repeated within 120 ms (300
        /// ms for Expand), a Select repeated on the control just selected, and any command other
        /// than Expand on a control whose latest Collapse comes after its latest Expand.
        /// </summary>
        private Boolean CheckForRepeat(UIAuditCommand command)
        {
            // Matches on control ID, name, pattern and value, so the same control with a different
            // value is not a repeat. For a non-Expand command at 10.000 s, an identical one at
            // 10.100 s is dropped and one at 10.130 s is kept.
            UIAuditCommand lastCommand = _commands.FindLast(tempCommand => tempCommand.ControlAutoID == command.ControlAutoID &&
                                                                           tempCommand.ControlName == command.ControlName &&
                                                                           tempCommand.ControlPattern == command.ControlPattern &&
                                                                           tempCommand.Value == command.Value);
            if (lastCommand != null)
            {
                DateTime lastTime = lastCommand.Executed;
                Int32 wait = command.ControlPattern == ControlPatternType.Expand ? 300 : 120;
                if (lastTime.AddMilliseconds(wait) > command.Executed)
                    return false;
            }
            // Last() has an element here because LogCommandWithChecks runs the checks only on a
            // non-empty list.
            if (_commands.Last().ControlPattern == ControlPatternType.Select &&
                command.ControlPattern == ControlPatternType.Select &&
                _commands.Last().ControlAutoID == command.ControlAutoID &&
                _commands.Last().ControlName == command.ControlName)
                return false;
            if (_commands.Count > 1)
            {
                Int32 indexCollapse = _commands.FindLastIndex(tempCommand => tempCommand.ControlAutoID == command.ControlAutoID &&
                                                                             tempCommand.ControlName == command.ControlName &&
                                                                             tempCommand.ControlPattern == ControlPatternType.Collapse);
                Int32 indexExpand = _commands.FindLastIndex(tempCommand => tempCommand.ControlAutoID == command.ControlAutoID &&
                                                                           tempCommand.ControlName == command.ControlName &&
                                                                           tempCommand.ControlPattern == ControlPatternType.Expand);
                // If neither a Collapse nor an Expand exists for the control, both indexes are -1
                // and the command passes.
                if (command.ControlPattern != ControlPatternType.Expand && indexCollapse > indexExpand)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Handles a command that arrives after one stamped later. It is inserted just before the
        /// last stored command and logged here, and returning false stops LogCommandWithChecks from
        /// adding it again. Only the last entry is compared, so the order is corrected by one step
        /// at most.
        /// </summary>
        private Boolean CheckForSwitch(UIAuditCommand command)
        {
            if (_commands.Last().Executed > command.Executed)
            {
                UIAuditCommand tempCommand = _commands.Last();
                _commands.RemoveAt(_commands.Count - 1);
                _commands.Add(command);
                _commands.Add(tempCommand);
                _logger.LogInformation(command.ToString());
                return false;
            }
            else
                return true;
        }

        /// <summary>
        /// Reads the whole JSON file into the script list, or starts an empty list when the file
        /// does not exist.
        /// </summary>
        private void LoadScripts()
        {
            if (File.Exists(_jsonAddress))
                using (StreamReader sr = new StreamReader(_jsonAddress))
                    _scripts = JsonConvert.DeserializeObject<List<UIAuditScript>>(sr.ReadToEnd());
            else
                _scripts = new List<UIAuditScript>();
        }

        private void LogCommand(UIAuditCommand command)
        {
            _commands.Add(command);
            _logger.LogInformation(command.ToString());
        }

        private void LogCommandWithChecks(UIAuditCommand command)
        {
            while (_pauseLogCommand);
            lock (_commandsLock)
            {
                // The checks read the last stored command, so the first command is stored without
                // them. They run in order, and the first one that returns false stops the rest.
                if (_commands.Any())
                    if (!CheckForFileDialogDump(command) || !CheckForRepeat(command) || !CheckForSwitch(command))
                        return;
                LogCommand(command);
            }
        }

        /// <summary>
        /// Called with the file dialog's outcome. Holding the lock and the pause flag, it removes
        /// everything recorded after the latest MainMenu Expand with an empty name. It then appends
        /// a fixed sequence: Invoke "Open File", Collapse of MainMenu, then either the path set on
        /// "File Name:" followed by Invoke "Open", or Invoke "Cancel".
        /// </summary>
        public void OpenFileHandler(Boolean fileOpened, String filePath)
        {
            Monitor.Enter(_commandsLock);
            _pauseLogCommand = true;
            Int32 index = _commands.FindLastIndex(command => command.ControlAutoID == "MainMenu" &&
                                                             command.ControlName == String.Empty &&
                                                             command.ControlPattern == ControlPatternType.Expand);
            // Starting after the Expand keeps the Expand itself. If the Expand is the last entry
            // the count is zero and nothing is removed; if no such Expand exists, nothing is
            // removed either.
            if (index > -1)
                _commands.RemoveRange(index + 1, _commands.Count - index - 1);
            UIAuditCommand newCommand = new UIAuditCommand
            {
                Executed = DateTime.Now,
                ControlAutoID = "OpenFilePickerAsync",
                ControlName = "Open File",
                ControlPattern = ControlPatternType.Invoke,
                Value = String.Empty
            };
            _commands.Add(newCommand);
            _logger.LogInformation(newCommand.ToString());
            // Each later command in the sequence is stamped 10 ms further ahead so it sorts after
            // the one before it. A handler command arriving soon after can be stamped earlier than
            // the last of these, and CheckForSwitch then moves it before that entry.
            newCommand = new UIAuditCommand()
            {
                Executed = DateTime.Now.AddMilliseconds(10),
                ControlAutoID = "MainMenu",
                ControlName = String.Empty,
                ControlPattern = ControlPatternType.Collapse,
                Value = String.Empty
            };
            _commands.Add(newCommand);
            _logger.LogInformation(newCommand.ToString());
            if (fileOpened)
            {
                newCommand = new UIAuditCommand
                {
                    Executed = DateTime.Now.AddMilliseconds(20),
                    ControlAutoID = "1148",
                    ControlName = "File Name:",
                    ControlPattern = ControlPatternType.Value,
                    Value = filePath
                };
                _commands.Add(newCommand);
                _logger.LogInformation(newCommand.ToString());
                newCommand = new UIAuditCommand
                {
                    Executed = DateTime.Now.AddMilliseconds(30),
                    ControlAutoID = "1",
                    ControlName = "Open",
                    ControlPattern = ControlPatternType.Invoke,
                    Value = String.Empty
                };
                _commands.Add(newCommand);
                _logger.LogInformation(newCommand.ToString());
            }
            else
            {
                newCommand = new UIAuditCommand
                {
                    Executed = DateTime.Now.AddMilliseconds(20),
                    ControlAutoID = "2",
                    ControlName = "Cancel",
                    ControlPattern = ControlPatternType.Invoke,
                    Value = String.Empty
                };
                _commands.Add(newCommand);
                _logger.LogInformation(newCommand.ToString());
            }
            _pauseLogCommand = false;
            Monitor.Exit(_commandsLock);
        }

        /// <summary>
        /// Must run before any events arrive and before StopThread, because it creates the script
        /// list and the session's script.
        /// </summary>
        public void StartThread(String appWinAutoId)
        {
            LoadScripts();
            // The new script takes its StartTime when it is constructed here, and receives the
            // command list in StopThread.
            _scripts.Add(new UIAuditScript());
            _scripts.Last().AppWinAutoId = appWinAutoId;
            _applicationWindow = AutomationElement.RootElement.FindFirst(TreeScope.Children,
                new PropertyCondition(AutomationElement.AutomationIdProperty, appWinAutoId));
            // The cache request is filled before AddEventHandlers activates it. The handlers read
            // AutomationId, Name, ControlType, selection-pattern availability, and the cached
            // scroll pattern and its percents.
            _cacheRequest.Add(AutomationElement.AutomationIdProperty);
            _cacheRequest.Add(AutomationElement.NameProperty);
            _cacheRequest.Add(AutomationElement.ControlTypeProperty);
            _cacheRequest.Add(AutomationElement.IsSelectionItemPatternAvailableProperty);
            _cacheRequest.Add(ScrollPattern.Pattern);
            _cacheRequest.Add(ScrollPattern.HorizontalScrollPercentProperty);
            _cacheRequest.Add(ScrollPattern.VerticalScrollPercentProperty);
            AddEventHandlers(_applicationWindow);
            _logger.LogInformation(DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss.fffffff") + " | Session Started");
        }

        public void StopThread()
        {
            _logger.LogInformation(DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss.fffffff") + " | Session Ended");
            // The live command list is attached, and the whole list of scripts, earlier sessions
            // included, replaces the file contents as indented JSON.
            _scripts.Last().Commands = _commands;
            using (StreamWriter sw = new StreamWriter(_jsonAddress, false))
                sw.Write(JsonConvert.SerializeObject(_scripts, Formatting.Indented));
        }
    }

    /// <summary>
    /// One recorded session: the window's automation ID, when the script object was created, and
    /// the commands captured for it.
    /// </summary>
    public class UIAuditScript
    {
        public String AppWinAutoId { get; set; }
        public DateTime StartTime { get; set; } = DateTime.Now;
        public List<UIAuditCommand> Commands { get; set; }
    }
}
