// Stand-in for the foot pedal device: a USB pedal with left, middle and right buttons that tells
// the program whenever a button goes down or comes up. No pedal is attached here; Press and
// Release raise the same button events that the device's reports would.
using System;

namespace FootPedal.Hid
{
    public enum PedalButton
    {
        Left,
        Middle,
        Right
    }

    public class PedalButtonEventArgs : EventArgs
    {
        public PedalButtonEventArgs(PedalButton button, bool isPressed)
        {
            Button = button;
            IsPressed = isPressed;
        }

        public PedalButton Button { get; }

        public bool IsPressed { get; }
    }

    public class FootPedalDevice : IDisposable
    {
        public event EventHandler<PedalButtonEventArgs> ButtonChanged;

        public void Press(PedalButton button) => ButtonChanged?.Invoke(this, new PedalButtonEventArgs(button, true));

        public void Release(PedalButton button) => ButtonChanged?.Invoke(this, new PedalButtonEventArgs(button, false));

        public void Dispose()
        {
            ButtonChanged = null;
        }
    }
}
