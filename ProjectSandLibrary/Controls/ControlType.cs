namespace ProjectSandLibrary.Controls
{
    /// <summary>
    /// The kind of a control.
    /// </summary>
    public enum ControlType
    {
        Animation,
        Button,
        CheckBox,
        Label,
        ListBox,
        Picture,
        TextBox
    }
}
