/*
 * A content control that shows AdornerContent in an adorner over its content while IsAdornerVisible
 * is true (the main window's busy overlay). FrameworkElementAdorner hosts the adorner content.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace AdornedControl
{
    public class AdornedControl : ContentControl
    {
        /// <summary>
        /// Each change of the flag goes through UpdateAdorner, which adds the adorner when the flag
        /// is true and content is set, and removes it otherwise.
        /// </summary>
        public static readonly DependencyProperty IsAdornerVisibleProperty = DependencyProperty.Register("IsAdornerVisible", typeof(bool), typeof(AdornedControl),
            new FrameworkPropertyMetadata(false, (d, e) => ((AdornedControl)d).UpdateAdorner()));

        /// <summary>
        /// The adorner holding the old element is torn down first, because UpdateAdorner returns
        /// early while an adorner exists and would otherwise keep showing the old content.
        /// </summary>
        public static readonly DependencyProperty AdornerContentProperty = DependencyProperty.Register("AdornerContent", typeof(FrameworkElement), typeof(AdornedControl),
            new FrameworkPropertyMetadata(null, (d, e) => { ((AdornedControl)d).HideAdorner(); ((AdornedControl)d).UpdateAdorner(); }));

        /// <summary>
        /// Non-null only while an adorner has been added to the layer; HideAdorner sets it back to
        /// null.
        /// </summary>
        private FrameworkElementAdorner adorner;

        public AdornedControl()
        {
            Loaded += (s, e) => UpdateAdorner();
            // Removing the adorner on Unloaded leaves the field null, so the next Loaded builds a
            // fresh one if the flag is still true.
            Unloaded += (s, e) => HideAdorner();
        }

        public bool IsAdornerVisible
        {
            get { return (bool)GetValue(IsAdornerVisibleProperty); }
            set { SetValue(IsAdornerVisibleProperty, value); }
        }

        public FrameworkElement AdornerContent
        {
            get { return (FrameworkElement)GetValue(AdornerContentProperty); }
            set { SetValue(AdornerContentProperty, value); }
        }

        private void UpdateAdorner()
        {
            if (!IsAdornerVisible || AdornerContent == null)
            {
                HideAdorner();
                return;
            }
            // Only one adorner is kept, so repeated calls while visible add nothing more to the
            // layer.
            if (adorner != null)
                return;

            // The layer exists once the control sits in a window; Loaded retries until then
            AdornerLayer layer = AdornerLayer.GetAdornerLayer(this);
            if (layer == null)
                return;
            adorner = new FrameworkElementAdorner(AdornerContent, this, AdornerPlacement.Inside);
            layer.Add(adorner);
        }

        private void HideAdorner()
        {
            if (adorner == null)
                return;
            AdornerLayer.GetAdornerLayer(this)?.Remove(adorner);
            // An element can have only one visual parent, so AdornerContent is released before a
            // later adorner takes it.
            adorner.DisconnectChild();
            adorner = null;
        }
    }
}
