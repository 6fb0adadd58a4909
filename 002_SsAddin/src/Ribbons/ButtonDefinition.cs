/*
 * Describes ribbon buttons. Each ButtonDefinition owns a ControlStatus for its visible and enabled
 * state, along with the callback function name, the image name and the tip texts that the ribbon
 * callbacks answer with.
 */
namespace SsAddin.Ribbons
{
    /// <summary>
    /// Visible and enabled state of a ribbon group or button.
    /// </summary>
    public class ControlStatus
    {
        public bool Visible { get; set; }
        public bool Enabled { get; set; }

        public ControlStatus(bool visible, bool enabled)
        {
            Visible = visible;
            Enabled = enabled;
        }
    }

    public class ButtonDefinition
    {
        public ControlStatus Status    { get; private set; }
        public string        Function  { get; private set; }
        public string        ImageName { get; private set; }
        public string        ScreenTip { get; private set; }
        public string        SuperTip  { get; private set; }

        public ButtonDefinition(bool visible, bool enabled, bool flag, string function, string imageName, string screenTip, string superTip)
        {
            // Status is the only part that can change. The tests see an enable set through one
            // ribbon in another ribbon's answer, so every holder of the same object sees the
            // change.
            Status    = new ControlStatus(visible, enabled);
            Function  = function;
            ImageName = imageName;
            ScreenTip = screenTip;
            SuperTip  = superTip;
        }
    }
}
