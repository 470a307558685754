/*
 * Lists the four game pads and the keyboard as controller choices.
 */
namespace Tools.Inputs
{
    public enum ControllerType
    {
        GamePad_One,
        GamePad_Two,
        GamePad_Three,
        GamePad_Four,
        Keyboard
    }
}
