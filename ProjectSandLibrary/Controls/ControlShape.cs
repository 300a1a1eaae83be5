namespace ProjectSandLibrary.Controls
{
    /// <summary>
    /// The area of a control that the mouse hits: Rectangle, Rectangular and Square fill its
    /// rectangle; Circular and Oval are the ellipse inscribed in it.
    /// </summary>
    public enum ControlShape
    {
        Rectangle,
        Rectangular,
        Square,
        Circular,
        Oval
    }
}
