/*
 * A Freezable that holds one arbitrary object in its Data dependency property. Because it is a
 * Freezable, it can be declared in resources and give a bound value to elements that cannot reach
 * the source binding context directly.
 */
using System.Windows;

namespace EVTEVO.UniViewer.UI.Core
{
    public class BindingProxy : Freezable
    {
        protected override Freezable CreateInstanceCore()
        {
            return new BindingProxy();
        }

        #region Data
        public static readonly DependencyProperty DataProperty = DependencyProperty.Register("Data", typeof(object), 
            typeof(BindingProxy));
        public object Data
        {
            get { return GetValue(DataProperty); }
            set { SetValue(DataProperty, value); }
        }
        #endregion
    }
}
