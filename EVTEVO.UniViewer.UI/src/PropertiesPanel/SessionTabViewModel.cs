/*
 * Shows the session's properties, toggles one when it is clicked, and keeps the saved user
 * settings in step. Settings are read once in the constructor and kept in memory. PropertyClicked
 * flips the matching entry in the shared UniViewerState, republishes the state's list and sends
 * SessionPropertySelected. It then updates the label list for Notewise3 or JVL sessions and saves
 * the whole settings object.
 */
using System.Collections.Generic;
using System.Linq;
using Caliburn.Micro;
using EVTEVO.Flex.Core.Config;
using EVTEVO.UniViewer.Core.Entities;
using EVTEVO.UniViewer.UI.Core;
using EVTEVO.UniViewer.UI.Core.Events;
using EVTEVO.UniViewer.UI.Models;
using EVTEVO.UniViewer.Core.Configuration;


namespace EVTEVO.UniViewer.UI.PropertiesPanel
{
    public class SessionTabViewModel : Screen
	{
        private readonly IConfigProvider<UserSettings> _configProvider;
        private readonly IEventAggregator _eventAggregator;
        private readonly UniViewerState _state;
        private List<SessionPropertyModel> _userSessionProperties;
        private UserSettings UserSettings { get; set; }
        public List<SessionPropertyModel> UserSessionProperties
        {
            get
            {
                return _userSessionProperties;
            }
            set
            {
                _userSessionProperties = value;
                NotifyOfPropertyChange(() => UserSessionProperties);
            }
        }

        public SessionTabViewModel(IConfigProvider<UserSettings> configProvider, IEventAggregator eventAggregator, UniViewerState state)
        {
            _configProvider = configProvider;
            _eventAggregator = eventAggregator;
            _state = state;

            UserSettings = _configProvider.GetConfig();
        }

        public void PropertyClicked(SessionPropertyModel propertyClicked)
        {

            
            // The entry is found with ==, so propertyClicked must be in the state list, or First
            // throws InvalidOperationException.
            _state.SessionProperties.First(sp => sp == propertyClicked).PropertyChecked = !_state.SessionProperties.First(sp => sp == propertyClicked).PropertyChecked;

            // Each assignment raises a change notification. Passing through an empty list first
            // means bindings see a different collection before the state's list, which is the same
            // object as before.
            UserSessionProperties = new List<SessionPropertyModel>();
            UserSessionProperties = _state.SessionProperties;
            _eventAggregator.PublishOnUIThread(new SessionPropertySelected());

            // Only Notewise and JVL sessions record their choices; other session types
            // still toggle but add nothing to the saved lists.
            if (_state.Session.SessionType == SessionType.Notewise3)
            {
                if (_state.SessionProperties.First(sp => sp == propertyClicked).PropertyChecked)
                {
                    UserSettings.NWSelectedProperties.Add(_state.SessionProperties.First(sp => sp == propertyClicked).PropertyLabel);
                }
                else 
                {
                    UserSettings.NWSelectedProperties.Remove(_state.SessionProperties.First(sp => sp == propertyClicked).PropertyLabel);
                }
            } 
            else if (_state.Session.SessionType == SessionType.JVL) 
            {
                if (_state.SessionProperties.First(sp => sp == propertyClicked).PropertyChecked)
                {
                    UserSettings.S7SelectedProperties.Add(_state.SessionProperties.First(sp => sp == propertyClicked).PropertyLabel);
                }
                else
                {
                    UserSettings.S7SelectedProperties.Remove(_state.SessionProperties.First(sp => sp == propertyClicked).PropertyLabel);
                }
            }

            // Saved on every click, even for session types that changed neither label list.
            _configProvider.SaveConfig(UserSettings);

        }
    }
}
