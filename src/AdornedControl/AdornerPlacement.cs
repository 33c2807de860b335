/*
 * Declares one enum with two values, Inside = 0 and Outside = 1.
 */
namespace AdornedControl
{
    /// <summary>
    /// Whether the adorner is inside or outside the control
    /// </summary>
    public enum AdornerPlacement
    {
        Inside,
        Outside
    }
}
