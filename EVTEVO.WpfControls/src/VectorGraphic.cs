/*
 * Declares a content control that holds a geometry, a normal brush and a hover brush as dependency
 * properties, so they can be set in markup, styled and bound. The class only stores these values;
 * how they are drawn is left to the style keyed to this type.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace EVTEVO.WpfControls
{
    public class VectorGraphic : ContentControl
    {
        public static readonly DependencyProperty GeometryProperty;
        public static readonly DependencyProperty BrushProperty;
        public static readonly DependencyProperty HoverBrushProperty;

        static VectorGraphic()
        {
            GeometryProperty = DependencyProperty.Register("Geometry", typeof(Geometry), typeof(VectorGraphic));
            BrushProperty = DependencyProperty.Register("Brush", typeof(Brush), typeof(VectorGraphic));
            HoverBrushProperty = DependencyProperty.Register("HoverBrush", typeof(Brush), typeof(VectorGraphic));
            // Points the default style key at this type so the theme style written for
            // VectorGraphic is picked up instead of the plain ContentControl one.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(VectorGraphic), new FrameworkPropertyMetadata(typeof(VectorGraphic)));
        }

        public Geometry Geometry
        {
            get => (Geometry)GetValue(GeometryProperty);
            set => SetValue(GeometryProperty, value);
        }

        public Brush Brush
        {
            get => (Brush)GetValue(BrushProperty);
            set => SetValue(BrushProperty, value);
        }

        public Brush HoverBrush
        {
            get => (Brush)GetValue(HoverBrushProperty);
            set => SetValue(HoverBrushProperty, value);
        }
    }
}
