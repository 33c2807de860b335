/*
 * The adorner that hosts a FrameworkElement: over the adorned element (Inside) or beside its right
 * edge (Outside).
 */
using System.Collections;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace AdornedControl
{
    public class FrameworkElementAdorner : Adorner
    {
        private readonly FrameworkElement child;
        private readonly AdornerPlacement placement;

        public FrameworkElementAdorner(FrameworkElement adornerChildElement, FrameworkElement adornedElement, AdornerPlacement placement)
            : base(adornedElement)
        {
            child = adornerChildElement;
            this.placement = placement;
            // Adding the element as a logical child as well as a visual one lets it inherit
            // property values and find resources through this adorner.
            AddLogicalChild(child);
            AddVisualChild(child);
        }

        protected override Size MeasureOverride(Size constraint)
        {
            Size size = AdornedElement.RenderSize;
            // For an adorned element of 200x50, Inside measures the child at 200x50, while Outside
            // measures it at infinite width by 50 and returns the child's own size, for example
            // 80x50.
            child.Measure(placement == AdornerPlacement.Inside ? size : new Size(double.PositiveInfinity, size.Height));
            return placement == AdornerPlacement.Inside ? size : child.DesiredSize;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            Size size = AdornedElement.RenderSize;
            // Outside places the child at x equal to the adorned width, for example 200, so it
            // starts at the right edge at the same top.
            child.Arrange(placement == AdornerPlacement.Inside ? new Rect(size) : new Rect(new Point(size.Width, 0), child.DesiredSize));
            return finalSize;
        }

        /// <summary>
        /// Exactly one child is reported, so GetVisualChild ignores the index.
        /// </summary>
        protected override int VisualChildrenCount => 1;

        protected override Visual GetVisualChild(int index) => child;

        protected override IEnumerator LogicalChildren => new ArrayList { child }.GetEnumerator();

        /// <summary>
        /// Releases the hosted element so that it can be shown by a new adorner.
        /// </summary>
        public void DisconnectChild()
        {
            // The adorner is expected to be out of the layer already, as HideAdorner removes it
            // before calling this.
            RemoveLogicalChild(child);
            RemoveVisualChild(child);
        }
    }
}
