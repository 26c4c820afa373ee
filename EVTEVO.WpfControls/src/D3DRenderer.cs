using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using EVTEVO.Controls;

namespace EVTEVO.WpfControls
{
    /// <summary>
    /// Shows the playback system's video: an Image whose source is a D3DImage over the engine's
    /// Direct3D 9 back buffer. The engine calls SetBackBuffer and InvalidateVideoImage from its own
    /// thread, so both are queued to this control's dispatcher, in the order they come.
    /// </summary>
    public class D3DRenderer : Image, IEvtevoCanRender
    {
        private readonly D3DImage _d3dImage = new D3DImage();
        private IntPtr _backBuffer;

        public D3DRenderer()
        {
            Source = _d3dImage;
            _d3dImage.IsFrontBufferAvailableChanged += D3DImage_IsFrontBufferAvailableChanged;
        }

        public void SetBackBuffer(IntPtr backBuffer)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                _backBuffer = backBuffer;
                ApplyBackBuffer();
            }));
        }

        public void InvalidateVideoImage()
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                // Nothing to redraw until a back buffer is set, or while the device is lost.
                if (!_d3dImage.IsFrontBufferAvailable || _d3dImage.PixelWidth == 0)
                    return;

                _d3dImage.Lock();
                _d3dImage.AddDirtyRect(new Int32Rect(0, 0, _d3dImage.PixelWidth, _d3dImage.PixelHeight));
                _d3dImage.Unlock();
            }));
        }

        private void ApplyBackBuffer()
        {
            if (!_d3dImage.IsFrontBufferAvailable)
                return;

            _d3dImage.Lock();
            _d3dImage.SetBackBuffer(D3DResourceType.IDirect3DSurface9, _backBuffer);
            _d3dImage.Unlock();
        }

        private void D3DImage_IsFrontBufferAvailableChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The D3DImage drops its back buffer when the device is lost; the engine only sends a
            // new one when its surface changes, so the last one is set again.
            if (_d3dImage.IsFrontBufferAvailable)
                ApplyBackBuffer();
        }
    }
}
