/*
 * Lets the user rebind hotkeys held in two editable lists. The constructor sorts every registered
 * hotkey into a channel list or a playback list by the first two characters of its ID text, then
 * publishes UnregisterKeys. A key press comes through AssignHotKeyCommand into AssignHotKey, which
 * removes the edited entry and records its list and position in shared fields. It then checks the
 * press, and on each branch a new HotKeyProperties object goes back into the same slot: a cleared
 * entry, a copy of the original, or the new binding.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Caliburn.Micro;
using EVTEVO.UniViewer.UI.Controls;
using EVTEVO.UniViewer.UI.Core;
using EVTEVO.UniViewer.UI.Core.Commands;
using EVTEVO.UniViewer.UI.Core.Events;
using EVTEVO.UniViewer.UI.Core.HotKeys;

namespace EVTEVO.UniViewer.UI.Preferences
{
    public class HotkeyPreferenceViewModel
    {
        private readonly HotKeyRegistry _hotKeyRegistry;
        private readonly DialogManager _dialogManager;
        private AssignHotKeyCommand _assignHotKeyCommand;
        private IEventAggregator _eventAggregator;

        /// <summary>
        /// Hand-off state read by AddPropertyBack: the object to insert, whether the edited entry
        /// came from the channel list, and its old index there; each edit overwrites all three
        /// before AddPropertyBack runs.
        /// </summary>
        HotKeyProperties propertyWithNewKey;
        bool deleteFromChannel;
        int indexToInsert;


        public HotkeyPreferenceViewModel(HotKeyRegistry hotKeyRegistry, DialogManager dialogManager, IEventAggregator eventAggregator)
        {
            _hotKeyRegistry = hotKeyRegistry;
            _dialogManager = dialogManager;
            _eventAggregator = eventAggregator;
            _eventAggregator.Subscribe(this);

            ChannelHotKeyActions = new ObservableCollection<HotKeyProperties>();
            PlaybackHotKeyActions = new ObservableCollection<HotKeyProperties>();
            // IDs whose text starts with 10, 11 or 12 go to the channel list, and those starting
            // with 13 go to the playback list. For example, an ID printing as 1305 lands in
            // playback, while an ID with any other first pair, or shorter than two characters,
            // appears in neither list.
            foreach (var property in _hotKeyRegistry.GetAllHotKeys())
            {
                var IDName = property.HotKeyID.ToString();
                var twoLetters = new string(IDName.Take(2).ToArray());
                switch (twoLetters)
                {
                    case "10":
                    case "11":
                    case "12":
                        ChannelHotKeyActions.Add(property);
                        break;
                    case "13":
                        PlaybackHotKeyActions.Add(property);
                        break;
                    default:
                        break;
                }
            }
            _eventAggregator.PublishOnUIThread(new UnregisterKeys());
        }

        public ObservableCollection<HotKeyProperties> ChannelHotKeyActions { get; set; }

        public ObservableCollection<HotKeyProperties> PlaybackHotKeyActions { get; set; }

        public AssignHotKeyCommand AssignHotKeyCommand
        {
            get
            {
                // Built on first read and reused afterwards; the context is cast with as, so a
                // context that is not a HotKeyProperties reaches AssignHotKey as null.
                return _assignHotKeyCommand ?? (_assignHotKeyCommand = new AssignHotKeyCommand(commandParameters =>
                    AssignHotKey(commandParameters.HotKey, commandParameters.Context as HotKeyProperties), null));
            }
        }

        /// <summary>
        /// The property must be in one of the two lists, or IndexOf gives -1 and the later Insert
        /// throws. Backspace or Delete is tested first, so clearing needs no modifier. After that,
        /// no modifier, all three modifiers, and Alt with Shift are rejected, which leaves Ctrl,
        /// Alt or Shift alone, Ctrl+Alt and Ctrl+Shift.
        /// </summary>
        public void AssignHotKey(HotKey hotkey, HotKeyProperties hotkeyProperty)
        {
            //First delete it from the list and then reinsert when finished decided later if it is re-insereted with an empty or new value
            if (ChannelHotKeyActions.Contains(hotkeyProperty))
            {
                deleteFromChannel = true;
                // The index is read before Remove so the replacement goes back into the same slot
                // and the list order is kept.
                indexToInsert = ChannelHotKeyActions.IndexOf(hotkeyProperty);
                ChannelHotKeyActions.Remove(hotkeyProperty);
            }
            else
            {
                deleteFromChannel = false;
                indexToInsert = PlaybackHotKeyActions.IndexOf(hotkeyProperty);
                PlaybackHotKeyActions.Remove(hotkeyProperty);
            }
            //check if pressed button is backspace or delete
            if (hotkey.Key == Key.Back || hotkey.Key == Key.Delete)
            {
                hotkeyProperty.HotKeyString = null;
                propertyWithNewKey = new HotKeyProperties
                {
                    Name = hotkeyProperty.Name,
                    ModifierCode = 0,
                    VirtualKeyCode = 0,
                    HotKeyID = hotkeyProperty.HotKeyID,
                    HotKeyString = null
                };
                AddPropertyBack();

            }
            //if no modifier is pressed
            else if (!hotkey.IsCtrlDown && !hotkey.IsAltDown && !hotkey.IsShiftDown)
            {

                SetHotKeyToOriginal(hotkeyProperty);
                _dialogManager.ShowMessageBox("A modifier has to be used: CTRL, ALT, SHIFT", "Error", MessageBoxOptions.Ok);
                return;
            }
            //if more than one modifier is pressed
            else if (hotkey.IsCtrlDown && hotkey.IsAltDown && hotkey.IsShiftDown)
            {
                // Must come before the Alt and Shift test, or Ctrl+Alt+Shift would get that
                // message instead.
                SetHotKeyToOriginal(hotkeyProperty);
                _dialogManager.ShowMessageBox("Can only use two modifiers at once", "Error", MessageBoxOptions.Ok);
                return;
            }
            //tried to use both alt and shift
            else if (hotkey.IsAltDown && hotkey.IsShiftDown)
            {
                SetHotKeyToOriginal(hotkeyProperty);
                _dialogManager.ShowMessageBox("Can't use the modifiers ALT and SHIFT together", "Error", MessageBoxOptions.Ok);
                return;
            }
            else
            {
                SetHotKey(hotkey, hotkeyProperty);
            }
        }

        /// <summary>
        /// Inserts a field-by-field copy of the entry, so the old slot holds a new instance
        /// carrying the unchanged binding.
        /// </summary>
        private void SetHotKeyToOriginal(HotKeyProperties hotKeyProperty)
        {
            propertyWithNewKey = new HotKeyProperties
            {
                Name = hotKeyProperty.Name,
                ModifierCode = hotKeyProperty.ModifierCode,
                VirtualKeyCode = hotKeyProperty.VirtualKeyCode,
                HotKeyID = hotKeyProperty.HotKeyID,
                HotKeyString = hotKeyProperty.HotKeyString,
            };
            AddPropertyBack();

        }

        //Inserts the property back into the collection it was deleted from with the new hotkey
        private void AddPropertyBack()
        {
            if (deleteFromChannel)
            {
                ChannelHotKeyActions.Insert(indexToInsert, propertyWithNewKey);
            }
            else
            {
                PlaybackHotKeyActions.Insert(indexToInsert, propertyWithNewKey);

            }
        }

        private void SetHotKey(HotKey hotkey, HotKeyProperties hotkeyProperty)
        {
            // Only the first two parts are kept, so anything after a second '+' is dropped; the
            // text needs at least one '+' for element 1 to exist.
            var controlAndCharacter = hotkey.ToString().Split('+');
            //convert so control is written in all capital letters for anyone who typed them with a lower case. Ex: ctrl+X
            controlAndCharacter[0] = controlAndCharacter[0].ToUpper();
            //Create a string that only keeps the modifier and the letter. It drops any unintentionally stored modifiers placed in the Shift property by WPF
            var hotkeyString = controlAndCharacter[0] + "+" + controlAndCharacter[1];

            //Checks for duplicate
            var result = PlaybackHotKeyActions.FirstOrDefault(qn => qn.HotKeyString == hotkeyString);
            // The edited entry was already removed from its list, so pressing its own current
            // combination again is not a duplicate and simply rebinds it; a clash with any other
            // entry restores the original without a message.
            var result2 = ChannelHotKeyActions.FirstOrDefault(qn => qn.HotKeyString == hotkeyString);

            if (result != null || result2 != null)
            {
                SetHotKeyToOriginal(hotkeyProperty);
                return;
            }
            // The duplicate check runs first, so Return is turned away either way; any other key
            // has its modifier and key text converted to codes by the registry.
            if (hotkey.Key != Key.Return)
            {
                // The stored string is the uppercased form built above, which is what later
                // duplicate checks compare against.
                propertyWithNewKey = new HotKeyProperties
                {
                    Name = hotkeyProperty.Name,
                    ModifierCode = _hotKeyRegistry.ConvertModifier(controlAndCharacter[0]),
                    VirtualKeyCode = (uint)_hotKeyRegistry.ConvertStringToKey(controlAndCharacter[1]),//Uses the letter part of the string to identify which key it is
                    HotKeyID = hotkeyProperty.HotKeyID,
                    HotKeyString = hotkeyString
                };

                AddPropertyBack();
            }
            else
            {
                SetHotKeyToOriginal(hotkeyProperty);
            }
        }
    }
}
