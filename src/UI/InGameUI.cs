/*
 * Turns the raw left button into one per-frame value shared by all controls. The value is Pressed
 * while the button is held, MouseUp for the single frame after release, and None otherwise.
 */
using Microsoft.Xna.Framework.Input;

namespace Celeste.Mod.EvneLio.UI
{
    public enum ExtendedButtonState
    {
        None,
        Pressed, // 按住
        MouseUp  // 松开的那一帧
    }

    public enum HoverState
    {
        None,
        Hovering,
        Selected
    }

    public static class InGameUI
    {
        // 每帧由 Update() 计算一次，所有控件读取同一个值
        public static ExtendedButtonState CYMELIAMouseLeftButtonState { get; private set; } = ExtendedButtonState.None;

        // 每帧调用一次，在控件的 Update() 之前
        public static void Update()
        {
            // Example: down, down, up, up gives Pressed, Pressed, MouseUp, None. MouseUp can only
            // follow a Pressed frame, so it never lasts two frames.
            if (Mouse.GetState().LeftButton == ButtonState.Pressed)
                CYMELIAMouseLeftButtonState = ExtendedButtonState.Pressed;
            else if (CYMELIAMouseLeftButtonState == ExtendedButtonState.Pressed)
                CYMELIAMouseLeftButtonState = ExtendedButtonState.MouseUp;
            else
                CYMELIAMouseLeftButtonState = ExtendedButtonState.None;
        }
    }
}
