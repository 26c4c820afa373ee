/*
 * A Border that holds the AudioBlockVisual given to its constructor, which cannot be changed
 * afterwards, along with a settable HighlightBrush property.
 */
using EVTEVO.WpfControls.AudioBar.Models;
using System.Windows.Controls;
using System.Windows.Media;

namespace EVTEVO.WpfControls.AudioBar.Controls;

public class AudioBlockElement : Border
{
    public AudioBlockElement(AudioBlockVisual audioBlock)
    {
        AudioBlockVisual = audioBlock;
    }

    public AudioBlockVisual AudioBlockVisual { get; }

    public Brush HighlightBrush { get; set; }
}
