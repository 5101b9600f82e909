/*
 * Builds mouse- and keyboard-driven in-game controls: a canvas container, a single-line text box,
 * a drop-down list box, and one- and two-axis sliders. Each control polls input in Update and
 * paints in Draw. Draw stretches Monocle's one-pixel texture over rectangles for fills and uses
 * ActiveFont for text. Every control except the canvas reads clicks from the shared
 * InGameUI.CYMELIAMouseLeftButtonState value, so they all react to the same press or release. A
 * control is built in coordinates relative to its canvas and is moved into screen space once, when
 * Canvas.AddItem shifts it through Offset. After that, its rectangles and Position have to move
 * together.
 */
using Celeste.Mod.EvneLio.UI;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Monocle;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Celeste.Mod.EvneLio.UIComponents
{
    /// <summary>
    /// Base for every control. Canvas forwards Update and Draw to each child in the order the
    /// children were added, so later children paint over earlier ones.
    /// </summary>
    public abstract class UIComponent
    {
        /// <summary>
        /// Canvas and both sliders set this to their rectangle's corner, and the sliders read it
        /// back while dragging. TextBox and ListBox leave it at zero until Offset moves them.
        /// </summary>
        public Vector2 Position { get; set; } = Vector2.Zero; // 相对坐标

        public abstract void Update(); // 更新方法

        public abstract void Draw(SpriteBatch spriteBatch); // 绘制方法

        // Moves the whole control: Position and the rectangles it draws and hit-tests with.
        protected internal virtual void Offset(Vector2 offset)
        {
            Position += offset;
        }
    }

    /// <summary>
    /// Holds child controls. It fills Bounds with one colour and then draws the children on top.
    /// Bounds only paints the background: nothing is clipped to it, and input is not limited to it.
    /// </summary>
    public class Canvas : UIComponent
    {
        /// <summary>
        /// Items added directly to this list skip AddItem's shift, so they keep the coordinates
        /// they were built with.
        /// </summary>
        public List<UIComponent> AllComponents = new List<UIComponent>();

        public Rectangle Bounds { get; set; }

        public Color BgBaseColor = Color.DarkBlue;

        public Canvas()
        {
            Position = Vector2.Zero;
            // With no arguments the canvas sits at the origin, so adding children to it does not
            // move them.
            Bounds = new Rectangle(0, 0, 800, 600); // 假定舞台大小为 800x600
        }

        /// <summary>
        /// The rectangle's corner becomes Position, and that is the shift AddItem applies. For
        /// example, a canvas at (100, 50) moves a text box built at (10, 10) to (110, 60).
        /// </summary>
        public Canvas(Rectangle Bounds, Color BgBaseColor)
        {
            Position = new Vector2(Bounds.X, Bounds.Y);
            this.Bounds = Bounds;
            this.BgBaseColor = BgBaseColor;
        }
        
        public void AddItem(UIComponent item)
        {
            // The whole item is shifted, with the rectangles it draws and hit-tests with, so adding
            // the same item twice shifts it twice. Adding an item to a second canvas also shifts it
            // again.
            item.Offset(Position); // 画布内元素的相对于舞台的位置是画布左上角加上自己的相对位置
            AllComponents.Add(item);
        }

        /// <summary>
        /// Moves the canvas and then each child by the same amount, so nested canvases move their
        /// whole subtree. The casts truncate toward zero: an offset of (2.7, -1.5) moves Bounds by
        /// (2, -1) while Position moves by the full fraction.
        /// </summary>
        protected internal override void Offset(Vector2 offset)
        {
            base.Offset(offset);
            Bounds = new Rectangle(Bounds.X + (int)offset.X, Bounds.Y + (int)offset.Y, Bounds.Width, Bounds.Height);
            foreach (var item in AllComponents)
            {
                item.Offset(offset);
            }
        }

        /// <summary>
        /// Children read the global mouse themselves, so two overlapping children can both respond
        /// to the same click.
        /// </summary>
        public override void Update()
        {
            foreach (var item in AllComponents)
            {
                item.Update();
            }
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            // 绘制底色
            spriteBatch.Draw(Monocle.Draw.Pixel.Texture.Texture_Safe, Bounds, Monocle.Draw.Pixel.ClipRect, BgBaseColor);

            foreach (var item in AllComponents)
            {
                item.Draw(spriteBatch);
            }
        }
    }

    /// <summary>
    /// A single-line text field. A left-button release inside it gives it focus, and a release
    /// outside takes focus away. While focused it blinks a cursor, turns key presses into edits
    /// with auto-repeat, and scrolls the text horizontally so the cursor stays in view.
    /// </summary>
    public class TextBox : UIComponent
    {
        /// <summary>
        /// In seconds: the cursor flips between visible and hidden each time this much focused time
        /// passes.
        /// </summary>
        private const float CursorBlinkInterval = 0.5f; // 光标闪烁间隔
        private float cursorBlinkTimer = 0f;           // 光标闪烁计时器
        private bool cursorVisible = true;            // 当前光标显隐状态
        private float keyTimer = 0f;           // 按键时间计时器
        private float repeatTimer = 0f;           // 按键重复计时器
        private bool keyProcess;           // 按键处理

        /// <summary>
        /// Both states are refreshed only in HandleKeyboardInput, which runs only while focused. So
        /// the first frame after focus returns compares against the state from the last focused
        /// frame, or against an all-up default the first time.
        /// </summary>
        private KeyboardState oldState;   // 上一帧键盘状态
        private KeyboardState currentState; // 当前帧键盘状态
        /// <summary>
        /// The key most recently passed to ProcessKey. It is cleared on the first frame that key is
        /// seen up.
        /// </summary>
        private Keys? repeatKey;          // 当前长按的键

        /// <summary>
        /// Starts as an empty string and changes only through Insert and Remove, so it is never
        /// null and Substring(0, CursorPosition) stays valid.
        /// </summary>
        public string Text { get; private set; } // 文本内容
        public string Placeholder { get; set; } // 占位文本

        // 文本框相关属性
        public Color TextBaseColor { get; set; }
        /// <summary>
        /// The Active colours are used while IsFocused is true, and the Base colours otherwise.
        /// </summary>
        public Color TextActiveColor { get; set; }
        public Color PlaceholderColor { get; set; }
        // 文本框样式相关属性
        public Color BgBaseColor { get; set; }
        public Color BgActiveColor { get; set; }
        public Color BorderBaseColor { get; set; }
        public Color BorderActiveColor { get; set; }
        public Color CursorColor { get; set; } // 光标颜色

        /// <summary>
        /// Used for painting, hit-testing and scroll limits. Text starts 5 pixels in from the left
        /// edge.
        /// </summary>
        public Rectangle Bounds { get; set; } // 文本框区域

        /// <summary>
        /// Setting this from code starts keyboard handling on the next Update. The next left-button
        /// release then sets it again from where the pointer is.
        /// </summary>
        public bool IsFocused { get; set; }  // 是否处于激活状态
        /// <summary>
        /// Insertion index into Text, kept between 0 and Text.Length by the guards in ProcessKey
        /// and by HandleMouseInput.
        /// </summary>
        public int CursorPosition { get; private set; } // 光标位置
        /// <summary>
        /// Pixels by which the text is shifted left so the cursor stays inside the box.
        /// </summary>
        public int ScrollOffset { get; private set; } // 右到左的滚动偏移量

        /// <summary>
        /// Raised with the new text after a character insert, Backspace or Delete. It is not raised
        /// for cursor moves.
        /// </summary>
        public event Action<string> OnTextChanged; // 文本变更事件

        public TextBox(Rectangle bounds)
        {
            Bounds = bounds;
            Text = "";
            Placeholder = "Please Input...";

            TextBaseColor = Color.Gray;
            TextActiveColor = Color.White;
            PlaceholderColor = Color.Gray;

            BgBaseColor = Color.DarkBlue;
            BgActiveColor = Color.CadetBlue;
            BorderBaseColor = Color.Blue;
            BorderActiveColor = Color.SkyBlue;
            CursorColor = Color.White;
            CursorPosition = 0;
            ScrollOffset = 0;
            IsFocused = false;
            cursorBlinkTimer = 0f;
            cursorVisible = true;
        }

        /// <summary>
        /// Focus is handled first, so the same release that focuses the box also places the cursor
        /// through HandleMouseInput in that frame.
        /// </summary>
        public override void Update()
        {
            HandleMouseActivate();
            if (IsFocused) // 仅在激活状态下处理输入
            {
                // 更新光标闪烁
                cursorBlinkTimer += Engine.DeltaTime;
                // The timer is reset to zero rather than reduced by the interval, so any time past
                // 0.5 s in the triggering frame is dropped.
                if (cursorBlinkTimer >= CursorBlinkInterval)
                {
                    cursorBlinkTimer = 0f;
                    cursorVisible = !cursorVisible;
                }

                HandleKeyboardInput();
                HandleMouseInput();
            }
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            var borderColor = IsFocused ? BorderActiveColor : BorderBaseColor;
            var bgColor = IsFocused ? BgActiveColor : BgBaseColor;
            var textColor = IsFocused ? TextActiveColor : TextBaseColor;

            // 绘制背景
            spriteBatch.Draw(Monocle.Draw.Pixel.Texture.Texture_Safe, Bounds, Monocle.Draw.Pixel.ClipRect, bgColor);
            // 绘制边框
            spriteBatch.Draw(Monocle.Draw.Pixel.Texture.Texture_Safe, new Rectangle(Bounds.X, Bounds.Y, Bounds.Width, 1), Monocle.Draw.Pixel.ClipRect, borderColor); // 上边框
            spriteBatch.Draw(Monocle.Draw.Pixel.Texture.Texture_Safe, new Rectangle(Bounds.X, Bounds.Y, 1, Bounds.Height), Monocle.Draw.Pixel.ClipRect, borderColor); // 左边框
            spriteBatch.Draw(Monocle.Draw.Pixel.Texture.Texture_Safe, new Rectangle(Bounds.X + Bounds.Width - 1, Bounds.Y, 1, Bounds.Height), Monocle.Draw.Pixel.ClipRect, borderColor); // 右边框
            spriteBatch.Draw(Monocle.Draw.Pixel.Texture.Texture_Safe, new Rectangle(Bounds.X, Bounds.Y + Bounds.Height - 1, Bounds.Width, 1), Monocle.Draw.Pixel.ClipRect, borderColor); // 下边框

            // 绘制文本
            string displayText = string.IsNullOrEmpty(Text) ? Placeholder : Text;
            // When Text is empty the placeholder is drawn instead, in PlaceholderColor. The text
            // is centred vertically using its measured height.
            var displayTextColor = string.IsNullOrEmpty(Text) ? PlaceholderColor : textColor;
            Vector2 textSize = ActiveFont.Measure(displayText);
            Vector2 textPosition = new Vector2(
                Bounds.X + 5 - ScrollOffset,
                Bounds.Y + (Bounds.Height - textSize.Y) / 2
            );

            ActiveFont.Draw(displayText, textPosition, displayTextColor);

            // 绘制光标
            if (IsFocused && cursorVisible)
            {
                // The cursor's x is the measured width of the text before CursorPosition, shifted
                // by the same 5-pixel inset and scroll as the text. It is 2 pixels wide and runs
                // from 5 pixels below the top to 5 pixels above the bottom.
                Vector2 cursorPositionOffset = ActiveFont.Measure(Text.Substring(0, CursorPosition));
                Vector2 cursorPosition = new Vector2(Bounds.X + 5 + cursorPositionOffset.X - ScrollOffset, Bounds.Y + 5);
                spriteBatch.Draw(Monocle.Draw.Pixel.Texture.Texture_Safe,
                    new Rectangle((int)cursorPosition.X, (int)cursorPosition.Y, 2, Bounds.Height - 10),
                    Monocle.Draw.Pixel.ClipRect, CursorColor);
            }
        }

        public void ChangeBgColor(Color bgBaseColor, Color bgActiveColor)
        {
            BgBaseColor = bgBaseColor;
            BgActiveColor = bgActiveColor;
        }
        public void ChangeTextColor(Color textBaseColor, Color textActiveColor)
        {
            TextBaseColor = textBaseColor;
            TextActiveColor = textActiveColor;
        }

        /// <summary>
        /// Bounds moves with Position, because drawing and hit-testing read only Bounds.
        /// </summary>
        protected internal override void Offset(Vector2 offset)
        {
            base.Offset(offset);
            Bounds = new Rectangle(Bounds.X + (int)offset.X, Bounds.Y + (int)offset.Y, Bounds.Width, Bounds.Height);
        }


        /// <summary>
        /// Applies auto-repeat for the held key, then handles at most one newly pressed key,
        /// meaning one that is down now but was up in the previous polled state.
        /// </summary>
        private void HandleKeyboardInput()
        {
            // 获取键盘状态
            oldState = currentState;
            currentState = Keyboard.GetState();

            // 处理按键处理的交替变化
            keyTimer += Engine.DeltaTime;
            while (keyTimer >= 0.5f)
            {
                keyTimer = 0f;
                keyProcess = !keyProcess;
            }

            // 处理按键重复
            if (repeatKey.HasValue)
            {
                // The first repeat fires once the key has been held 0.5 s. Setting the timer to
                // 0.46 makes each later repeat fire after another 0.04 s of holding, so every key
                // starts a fresh 0.5 s wait.
                if (currentState[repeatKey.Value] == KeyState.Down)
                {
                    repeatTimer += Engine.DeltaTime;
                    if (repeatTimer >= 0.5f)
                    {
                        ProcessKey(repeatKey.Value);
                        repeatTimer = 0.46f;
                    }
                }
                else
                {
                    repeatTimer = 0f;
                    repeatKey = null;
                }
            }

            // 处理新按键
            foreach (var key in currentState.GetPressedKeys())
            {
                // The break means only the first newly pressed key from GetPressedKeys is handled
                // this frame. Another key that went down in the same frame is no longer new on the
                // next frame, so it is not handled then either.
                if (oldState[key] == KeyState.Up)
                {
                    ProcessKey(key);
                    break;
                }
            }
        }

        /// <summary>
        /// Every key becomes the repeat key, including keys that make no edit. Only A to Z, Space,
        /// Backspace, Delete, Left and Right change anything. Keys that fail their guard, such as
        /// Backspace at position 0, do nothing. The scroll offset is rechecked after every key.
        /// </summary>
        private void ProcessKey(Keys key)
        {
            if (repeatKey != key)
            {
                repeatKey = key; // 记录新的重复按键
                repeatTimer = 0f; // 重置计时器
            }

            // 转换为小写字母
            if (key >= Keys.A && key <= Keys.Z)
            {
                // Letters are taken by their distance from Keys.A, so Keys.C gives 'a' + 2 = 'c'.
                // Shift is not checked, so only lowercase letters come out.
                char letter = (char)('a' + (key - Keys.A));
                InsertCharacter(letter);
            }
            // 输入空格
            else if (key == Keys.Space)
            {
                InsertCharacter(' ');
            }

            else if (key == Keys.Back && CursorPosition > 0)
            {
                // For example, Text "abc" with the cursor at 2 becomes "ac" with the cursor at 1.
                Text = Text.Remove(CursorPosition - 1, 1); // 删除光标左侧的字符
                CursorPosition--; // 光标左移
                OnTextChanged?.Invoke(Text); // 通知事件
            }
            else if (key == Keys.Delete && CursorPosition < Text.Length)
            {
                // Delete removes the character after the cursor, so the cursor index stays where
                // it is.
                Text = Text.Remove(CursorPosition, 1); // 删除光标右侧的字符
                OnTextChanged?.Invoke(Text); // 通知事件
            }

            // 方向键控制光标移动
            else if (key == Keys.Left && CursorPosition > 0)
            {
                CursorPosition--; // 光标左移
            }
            else if (key == Keys.Right && CursorPosition < Text.Length)
            {
                CursorPosition++; // 光标右移
            }

            // 更新滚动偏移量
            UpdateScrollOffset();
        }

        /// <summary>
        /// This runs every frame, focused or not, so each release moves focus: the box under the
        /// pointer gains it and every other text box loses it. Only where the pointer is at release
        /// matters, not where the press began.
        /// </summary>
        private void HandleMouseActivate()
        {
            var mouseState = Mouse.GetState();
            if (Bounds.Contains(new Point(mouseState.X, mouseState.Y)))
            {
                // 如果按下鼠标左键，激活文本框并设置光标
                if (InGameUI.CYMELIAMouseLeftButtonState is ExtendedButtonState.MouseUp) 
                { 
                    // The cursor is shown at once on focus, so the first blink happens a full
                    // interval later.
                    IsFocused = true;
                    // 重置光标闪烁计时器
                    cursorBlinkTimer = 0f;
                    cursorVisible = true;
                }
            }
            else
            {
                // 如果点击文本框之外，取消激活
                if (InGameUI.CYMELIAMouseLeftButtonState is ExtendedButtonState.MouseUp)
                {
                    IsFocused = false;
                    // 重置光标闪烁计时器
                    cursorBlinkTimer = 0f;
                    cursorVisible = false;

                }
            }
        }

        private void HandleMouseInput()
        {
            var mouseState = Mouse.GetState();

            // 计算光标位置
            if (Bounds.Contains(new Point(mouseState.X, mouseState.Y)) && InGameUI.CYMELIAMouseLeftButtonState == ExtendedButtonState.MouseUp)
            {
                // Adding ScrollOffset measures the click against the whole unscrolled text. For
                // example, Bounds.X 100, ScrollOffset 40 and mouse x 150 give 90.
                Vector2 mousePosition = new Vector2(mouseState.X - Bounds.X + ScrollOffset, 0); // 转换为文本框的本地坐标
                // The first index whose prefix width reaches the mouse X wins. A click past the
                // end of the text puts the cursor at the end.
                CursorPosition = Text.Length;
                // This measures up to Text.Length + 1 prefixes. With "ab" and 10-pixel letters, a
                // local x of 3 gives index 1, because prefix width 0 is below 3 and width 10
                // reaches it. So the cursor lands after the character that was clicked.
                for (int i = 0; i <= Text.Length; i++)
                {
                    Vector2 textSizeAtIndex = ActiveFont.Measure(Text.Substring(0, i));
                    if (textSizeAtIndex.X >= mousePosition.X)
                    {
                        CursorPosition = i;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Inserts at the cursor, moves the cursor past the new character, then notifies listeners.
        /// Text length is not limited.
        /// </summary>
        private void InsertCharacter(char character)
        {
            Text = Text.Insert(CursorPosition, character.ToString()); // 插入字符
            CursorPosition++; // 光标右移
            OnTextChanged?.Invoke(Text); // 通知事件
        }

        /// <summary>
        /// Keeps the cursor between 0 and Width - 10 pixels inside the visible area. Only
        /// ProcessKey calls this, so placing the cursor with a mouse click does not change the
        /// scroll.
        /// </summary>
        private void UpdateScrollOffset()
        {
            Vector2 textSizeAtCursor = ActiveFont.Measure(Text.Substring(0, CursorPosition));
            // 如果光标超出右边界，滚动偏移量向右
            if (textSizeAtCursor.X - ScrollOffset > Bounds.Width - 10)
            {
                // For example, with Width 200 and a prefix width of 250, 250 - 0 > 190, so
                // ScrollOffset becomes 60 and the cursor sits 190 pixels into the text area.
                ScrollOffset = (int)textSizeAtCursor.X - Bounds.Width + 10;
            }
            // 如果光标超出左边界，滚动偏移量向左
            else if (textSizeAtCursor.X - ScrollOffset < 0)
            {
                // When the cursor moves left of the visible area, the text scrolls so the cursor
                // sits at the left edge.
                ScrollOffset = (int)textSizeAtCursor.X;
            }
        }

    }

    /// <summary>
    /// A drop-down. A button shows Items[SelectedIndex], and a release over it opens or closes a
    /// column of rows below it, each as tall as the button. The constructor's buttonName is
    /// Items[0], so it is the first selectable row and the initial selection.
    /// </summary>
    public class ListBox : UIComponent
    {
        public List<string> Items { get; set; }
        /// <summary>
        /// Parallel to Items: Update and Draw index both lists with the same i, so they must stay
        /// the same length. The Add methods keep them in step.
        /// </summary>
        public List<HoverState> ItemState { get; set; }
        /// <summary>
        /// Draw reads Items[SelectedIndex], so this must stay a valid index into Items.
        /// </summary>
        public int SelectedIndex { get; set; }

        public Color TextBaseColor { get; set; }
        public Color TextHoverColor { get; set; }
        public Color TextSelectedColor { get; set; }
        public Color BgBaseColor { get; set; }
        public Color BgHoverColor { get; set; }
        public Color BgSelectedColor { get; set; }

        private bool IsExpanded { get; set; }

        private Rectangle buttonBounds; // 按钮区域
        /// <summary>
        /// Covers the button plus every row. Only its X and Y are read, and row i starts at Y + (1
        /// + i) × button height.
        /// </summary>
        private Rectangle listBounds;   // 列表区域

        /// <summary>
        /// The incoming rectangle is copied into the field of the same name. Position is not set
        /// here.
        /// </summary>
        public ListBox(Rectangle buttonBounds, string buttonName = "None")
        {
            Items = new List<string> { buttonName };
            ItemState = new List<HoverState> { HoverState.None };
            SelectedIndex = 0;
            IsExpanded = false;
            // 样式初始化
            TextBaseColor = Color.SkyBlue;
            TextHoverColor = Color.LightGray;
            TextSelectedColor = Color.Gold;
            BgBaseColor = Color.DarkBlue;
            BgHoverColor = Color.SteelBlue;
            BgSelectedColor = Color.DarkOrange;

            // 初始化区域
            listBounds = new Rectangle(
                buttonBounds.X,
                buttonBounds.Y,
                buttonBounds.Width,
                buttonBounds.Height * (1 + Items.Count)
            );

            this.buttonBounds = new Rectangle(
                buttonBounds.X, 
                buttonBounds.Y,
                buttonBounds.Width,
                buttonBounds.Height
                );
        }

        /// <summary>
        /// Recomputes listBounds so its height counts the new row.
        /// </summary>
        public void Add(string itemName)
        {
            Items.Add(itemName);
            ItemState.Add(HoverState.None);
            
            // 初始化区域
            listBounds = new Rectangle(
                buttonBounds.X,
                buttonBounds.Y,
                buttonBounds.Width,
                buttonBounds.Height * (1 + Items.Count)
            );
        }

        /// <summary>
        /// An empty list adds nothing and only recomputes listBounds.
        /// </summary>
        public void Add(List<string> itemNameList)
        {
            foreach (var itemName in itemNameList)
            {
                Items.Add(itemName);
                ItemState.Add(HoverState.None);
            }

            // 初始化区域
            listBounds = new Rectangle(
                buttonBounds.X,
                buttonBounds.Y,
                buttonBounds.Width,
                buttonBounds.Height * (1 + Items.Count)
            );
        }

        public void ChangeBgColor(Color BgBaseColor, Color BgHoverColor, Color BgSelectedColor)
        {
            this.BgBaseColor = BgBaseColor;
            this.BgHoverColor = BgHoverColor;
            this.BgSelectedColor = BgSelectedColor;
        }
        public void ChangeTextColor(Color TextBaseColor, Color TextHoverColor, Color TextSelectedColor)
        {
            this.TextBaseColor = TextBaseColor;
            this.TextHoverColor = TextHoverColor;
            this.TextSelectedColor = TextSelectedColor;
        }

        /// <summary>
        /// buttonBounds and listBounds are fields, so Rectangle.Offset changes them in place.
        /// Called on a property, it would change only a copy.
        /// </summary>
        protected internal override void Offset(Vector2 offset)
        {
            base.Offset(offset);
            buttonBounds.Offset((int)offset.X, (int)offset.Y);
            listBounds.Offset((int)offset.X, (int)offset.Y);
        }

        /// <summary>
        /// When collapsed, only a release over the button does anything: it expands the list. When
        /// expanded, a release over the button collapses it. A row under the pointer shows a
        /// pressed highlight on Pressed, is chosen on release, and shows a hover highlight on None.
        /// Any non-None state with the pointer off the button and every row collapses the list.
        /// </summary>
        public override void Update()
        {
            var mouseState = Mouse.GetState();
            Point mousePosition = new Point(mouseState.X, mouseState.Y);

            // 控件收缩状态
            if (!IsExpanded)
            {
                // The return means rows are not hit-tested while collapsed, even though they
                // occupy the area below the button.
                if (buttonBounds.Contains(mousePosition))
                {
                    if (InGameUI.CYMELIAMouseLeftButtonState == ExtendedButtonState.MouseUp)
                    {
                        IsExpanded = !IsExpanded;
                    }
                }

                return;
            }

            // 控件展开转收缩状态
            if (buttonBounds.Contains(mousePosition)) // 点击按钮时收缩并回收ItemState状态
            {
                // Collapsing clears every row's highlight so nothing stale shows the next time the
                // list opens. The logged value is false at this point.
                if (InGameUI.CYMELIAMouseLeftButtonState == ExtendedButtonState.MouseUp)
                {
                    IsExpanded = !IsExpanded;
                    for (int i = 0; i < ItemState.Count; i++)
                        ItemState[i] = HoverState.None;
                    Logger.Log(LogLevel.Warn, "CYMELIA", IsExpanded.ToString());
                    return;
                }
            }

            // 遍历子Button
            for (int i = 0; i < Items.Count; i++)
            {
                // Row rectangles match those in Draw. For a button at (10, 20, 100, 30), row 0
                // spans y 50 to 79 and row 1 spans y 80 to 109.
                Rectangle itemRect = new Rectangle
                (
                    listBounds.X,
                    listBounds.Y + (1 + i) * buttonBounds.Height,
                    buttonBounds.Width, 
                    buttonBounds.Height
                );

                if (itemRect.Contains(mousePosition))
                {
                    // 按钮点击状态 -> 按钮按下
                    if (InGameUI.CYMELIAMouseLeftButtonState == ExtendedButtonState.Pressed)
                    {
                        // Highlights the row while the button is held. A row is chosen only on
                        // release.
                        ItemState[i] = HoverState.Selected;
                    }
                    // 按钮点击状态 -> 按钮按下并松开
                    else if (InGameUI.CYMELIAMouseLeftButtonState == ExtendedButtonState.MouseUp)
                    {
                        // The chosen row becomes the button's text, and the list closes.
                        ItemState[i] = HoverState.None;
                        SelectedIndex = i;
                        IsExpanded = false;
                    }
                    // 按钮点击状态 -> hover at item
                    else if (InGameUI.CYMELIAMouseLeftButtonState == ExtendedButtonState.None)
                    {
                        ItemState[i] = HoverState.Hovering;
                    }

                    // 回收后续Item的状态
                    for (int j = i + 1; j < Items.Count; j++)
                    {
                        // Rows above i were already cleared by the loop's fall-through line, so
                        // this leaves only row i highlighted.
                        ItemState[j] = HoverState.None;
                    }
                    return;
                }
                ItemState[i] = HoverState.None;
            }

            // 控件展开情况下在UI外点击直接收缩并回收ItemState状态
            if (!buttonBounds.Contains(mousePosition) && InGameUI.CYMELIAMouseLeftButtonState != ExtendedButtonState.None)
            {
                // Reached only when no row contains the pointer. A plain press outside already
                // collapses the list, before any release.
                IsExpanded = false;
                for (int i = 0; i < ItemState.Count; i++)
                    ItemState[i] = HoverState.None;
            }
            return;
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            // 绘制按钮
            spriteBatch.Draw(Monocle.Draw.Pixel.Texture.Texture_Safe, buttonBounds, Monocle.Draw.Pixel.ClipRect, BgBaseColor);
            // The button always uses the base colours. Row highlights apply only to the expanded
            // rows.
            string buttonText = Items[SelectedIndex];
            Vector2 textSize = ActiveFont.Measure(buttonText);
            Vector2 textPosition = new Vector2(
                buttonBounds.X + 5,
                buttonBounds.Y + (buttonBounds.Height - textSize.Y) / 2);
            ActiveFont.Draw(buttonText, textPosition, TextBaseColor);
            // 绘制列表
            if (IsExpanded)
            {
                // Each row's colours come from its ItemState entry, which Update sets for the
                // current pointer.
                for (int i = 0; i < Items.Count; i++)
                {
                    Rectangle itemRect = new Rectangle
                    (
                        listBounds.X,
                        listBounds.Y + (1 + i) * buttonBounds.Height,
                        buttonBounds.Width,
                        buttonBounds.Height
                    );
                    
                    textSize = ActiveFont.Measure(Items[i]);
                    textPosition = new Vector2(
                        itemRect.X + 5,
                        itemRect.Y + (itemRect.Height - textSize.Y) / 2);

                    Color bgColor = BgBaseColor, textColor = TextBaseColor;

                    // 按钮点击到hover、点击状态颜色修改
                    if (ItemState[i] == HoverState.Hovering)
                    {
                        bgColor = BgHoverColor;
                        textColor = TextHoverColor;
                    }
                    else if (ItemState[i] == HoverState.Selected)
                    {
                        bgColor = BgSelectedColor;
                        textColor = TextSelectedColor;
                    } 

                    spriteBatch.Draw(Monocle.Draw.Pixel.Texture.Texture_Safe, itemRect, Monocle.Draw.Pixel.ClipRect, bgColor);
                    ActiveFont.Draw(Items[i], textPosition, textColor);
                }
            }
            return;
        }
    }

    /// <summary>
    /// A horizontal slider. The knob is centred on the track's left-middle point at the minimum and
    /// moves linearly to the right edge at the maximum. Pressing inside the track starts a drag
    /// that follows the pointer's x until the button state reads None.
    /// </summary>
    public class FloatSlider : UIComponent
    {
        /// <summary>
        /// Read-only. The value changes only through dragging or AdjustKnobRectangle.
        /// </summary>
        public float CurrentValue { get { return currentValue; } }

        public Color sliderColor = Color.SkyBlue;
        public Color knobColor = Color.White;

        private float minValue;
        private float maxValue = 10;
        private float currentValue;
        private Rectangle sliderRectangle = new Rectangle(0, 0, 200, 40);
        /// <summary>
        /// Knob top-left when the value is at its minimum, so the knob's centre sits on the track's
        /// left-middle point.
        /// </summary>
        private Vector2 knob_leftup_corner = new Vector2(-20, -10);
        private Rectangle knobRectangle = new Rectangle(-20, -10, 40, 60);
        private bool isDragging = false;

        /// <summary>
        /// For example, track (100, 200, 200, 40) with knob size (20, 20) gives a corner of (90,
        /// 210). A value of 5 in [0, 10] normalises to 0.5, so the knob x is 190.
        /// </summary>
        public FloatSlider(Rectangle sliderRectangle, Vector2 knobSize, float minValue, float maxValue, float currentValue)
        {
            Position = new Vector2(sliderRectangle.X, sliderRectangle.Y);
            this.sliderRectangle = sliderRectangle;
            Vector2 sliderMidPoint = new Vector2(sliderRectangle.X, sliderRectangle.Y + sliderRectangle.Height / 2);
            this.knob_leftup_corner = sliderMidPoint - knobSize / 2;
            this.knobRectangle = new Rectangle(0, 0, (int)knobSize.X, (int)knobSize.Y);

            // 维护最大最小值
            this.minValue = Math.Min(minValue, maxValue);
            // Reversed bounds are swapped, so min is never above max.
            this.maxValue = Math.Max(minValue, maxValue);
            // Equal bounds are widened by 2 so the normalising division in AdjustKnobRectangle
            // never divides by zero.
            if (this.maxValue == this.minValue)
                this.maxValue += 2;

            // 维护当前值有效性
            this.currentValue = Math.Clamp(currentValue, this.minValue, this.maxValue);

            // The constructor's knobRectangle has position 0, 0; this call sets the real knob
            // position from the clamped value.
            AdjustKnobRectangle(this.currentValue);
        }

        public void ChangeColor(Color sliderColor, Color knobColor)
        {
            this.sliderColor = sliderColor;
            this.knobColor = knobColor;
        }

        /// <summary>
        /// The stored knob corner moves and the knob is recomputed from it. Position moves in the
        /// base call, which keeps the drag math in Update lined up with the track.
        /// </summary>
        protected internal override void Offset(Vector2 offset)
        {
            base.Offset(offset);
            sliderRectangle.Offset((int)offset.X, (int)offset.Y);
            knob_leftup_corner += offset;
            AdjustKnobRectangle(currentValue);
        }

        /// <summary>
        /// Stores the value as well as placing the knob. The knob's corner is truncated to whole
        /// pixels.
        /// </summary>
        private void AdjustKnobRectangle(float current_value)
        {
            currentValue = current_value;
            float normalized = (currentValue - minValue) / (maxValue - minValue); // [0, 1]映射值
            Vector2 knobCorner = knob_leftup_corner + new Vector2(normalized * sliderRectangle.Width, 0);
            knobRectangle.X = (int)knobCorner.X;
            knobRectangle.Y = (int)knobCorner.Y;
        }

        /// <summary>
        /// The drag keeps going after the pointer leaves the track, and it ends only on a frame
        /// that reads None. So a frame reporting MouseUp still updates the value.
        /// </summary>
        public override void Update()
        {
            MouseState state = Mouse.GetState();
            Point mousePosition = new Point(state.X, state.Y);

            if (sliderRectangle.Contains(mousePosition))
            {
                if (InGameUI.CYMELIAMouseLeftButtonState == ExtendedButtonState.Pressed)
                {
                    isDragging = true;
                }
            }

            if(isDragging == true)
            {
                // 检测鼠标是否松开
                if (InGameUI.CYMELIAMouseLeftButtonState == ExtendedButtonState.None)
                {
                    isDragging = false;
                    return;
                }

                // The pointer's x relative to the track's left edge, which is where Position sits.
                // For example, Position.X 100, width 200 and mouse x 250 give 0.75, which is 7.5
                // on a 0–10 range.
                float DrawPosX = state.X - this.Position.X; 
                float NormalPos = Math.Clamp(DrawPosX / sliderRectangle.Width, 0, 1);

                currentValue = NormalPos * (maxValue - minValue) + minValue;
                AdjustKnobRectangle(currentValue);
            }
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            // 绘制轴身
            spriteBatch.Draw(Monocle.Draw.Pixel.Texture.Texture_Safe, sliderRectangle, Monocle.Draw.Pixel.ClipRect, sliderColor);
            // 绘制滑块
            spriteBatch.Draw(Monocle.Draw.Pixel.Texture.Texture_Safe, knobRectangle, Monocle.Draw.Pixel.ClipRect, knobColor);
        }
    }

    /// <summary>
    /// A two-axis slider. The knob's top-left is offset by half its size from the plane's top-left,
    /// so the knob centres on the point that matches the value. Internally y grows downward with
    /// the screen, and CurrentValue flips it so the top edge reports the maximum.
    /// </summary>
    public class PlaneSlider : UIComponent
    {
        /// <summary>
        /// Flips y within its range. With min (0, 0) and max (10, 10), an internal y of 2 near the
        /// top reports 8.
        /// </summary>
        public Vector2 CurrentValue { get { return new Vector2(currentValue.X, (maxValue - currentValue + minValue).Y); } }

        // 热修改接口
        private Color planeColor = Color.SkyBlue;
        /// <summary>
        /// Both colours are private and can be changed only through ChangeColor.
        /// </summary>
        private Color knobColor = Color.White;

        // 数据
        private Vector2 currentValue = new Vector2(5, 5);
        private Vector2 minValue = new Vector2(0, 0);
        private Vector2 maxValue = new Vector2(10, 10);
        // 滑块数据
        private Rectangle planeRectangle = new Rectangle(0, 0, 200, 200);
        private Vector2 knob_leftup_corner = new Vector2(-10, -10);
        private Rectangle knobRectangle = new Rectangle(-10, -10, 20, 20);

        // 交互处理
        private bool isDragging = false;

        /// <summary>
        /// The currentValue passed in is stored unflipped, so (x, 8) on a 0–10 range puts the knob
        /// near the bottom, and CurrentValue then reports 2 for y.
        /// </summary>
        public PlaneSlider(Rectangle planeRectangle, Vector2 knobSize, Vector2 minValue, Vector2 maxValue, Vector2 currentValue)
        {
            Position = new Vector2(planeRectangle.X, planeRectangle.Y);
            this.planeRectangle = planeRectangle;
            this.knobRectangle = new Rectangle(0, 0, (int)knobSize.X, (int)knobSize.Y);

            // 维护最大最小值
            float minValue_x = Math.Min(minValue.X, maxValue.X);
            // Each axis is ordered separately, so reversed bounds on one axis do not affect the
            // other.
            float maxValue_x = Math.Max(minValue.X, maxValue.X);
            float minValue_y = Math.Min(minValue.Y, maxValue.Y);
            float maxValue_y = Math.Max(minValue.Y, maxValue.Y);

            // Each axis is widened separately when its bounds are equal, which avoids a zero
            // divisor in AdjustKnobRectangle.
            if (minValue_x == maxValue_x) maxValue_x += 2;
            if (minValue_y == maxValue_y) maxValue_y += 2;

            this.minValue = new Vector2(minValue_x, minValue_y);
            this.maxValue = new Vector2(maxValue_x, maxValue_y);

            // 维护当前值有效性
            this.currentValue = new Vector2(Math.Clamp(currentValue.X, this.minValue.X, this.maxValue.X), Math.Clamp(currentValue.Y, this.minValue.Y, this.maxValue.Y));

            // Knob top-left at the minimum on both axes, which puts the knob's centre on the
            // plane's top-left corner.
            this.knob_leftup_corner = new Vector2(planeRectangle.X - knobSize.X / 2, planeRectangle.Y - knobSize.Y / 2);
            AdjustKnobRectangle(this.currentValue);
        }

        /// <summary>
        /// Each axis is normalised and scaled by the plane's width or height separately. The knob's
        /// corner is truncated to whole pixels.
        /// </summary>
        private void AdjustKnobRectangle(Vector2 current_value)
        {
            currentValue = current_value;
            float normalized_x = (currentValue - minValue).X / (maxValue - minValue).X; // [0, 1]映射值
            float normalized_y = (currentValue - minValue).Y / (maxValue - minValue).Y; // [0, 1]映射值
            Vector2 knobCorner = knob_leftup_corner + new Vector2(normalized_x * planeRectangle.Width, normalized_y * planeRectangle.Height);
            knobRectangle.X = (int)knobCorner.X;
            knobRectangle.Y = (int)knobCorner.Y;
        }

        public void ChangeColor(Color sliderColor, Color knobColor)
        {
            planeColor = sliderColor;
            this.knobColor = knobColor;
        }

        /// <summary>
        /// Moves the plane and the knob's base corner, then recomputes the knob so it keeps its
        /// value.
        /// </summary>
        protected internal override void Offset(Vector2 offset)
        {
            base.Offset(offset);
            planeRectangle.Offset((int)offset.X, (int)offset.Y);
            knob_leftup_corner += offset;
            AdjustKnobRectangle(currentValue);
        }

        /// <summary>
        /// Same drag rules as FloatSlider, applied to both axes. The drag begins with a press
        /// inside the plane and ends on a frame that reads None.
        /// </summary>
        public override void Update()
        {
            MouseState state = Mouse.GetState();
            Point mousePosition = new Point(state.X, state.Y);

            if (planeRectangle.Contains(mousePosition))
            {
                if (InGameUI.CYMELIAMouseLeftButtonState == ExtendedButtonState.Pressed)
                {
                    isDragging = true;
                }
            }

            if (isDragging == true)
            {
                // 检测鼠标是否松开
                if (InGameUI.CYMELIAMouseLeftButtonState == ExtendedButtonState.None)
                {
                    // On the release frame the value stays where the last drag frame put it.
                    isDragging = false;
                    return;
                }
                float DrawPosX = state.X - this.Position.X;
                float DrawPosY = state.Y - this.Position.Y;

                // Each axis is clamped to 0–1, so dragging past an edge holds the knob on that
                // edge.
                float NormalPos_x = Math.Clamp(DrawPosX / planeRectangle.Width, 0, 1);
                float NormalPos_y = Math.Clamp(DrawPosY / planeRectangle.Height, 0, 1);

                float currentValue_x = NormalPos_x * (maxValue - minValue).X + minValue.X;
                float currentValue_y = NormalPos_y * (maxValue - minValue).Y + minValue.Y;
                AdjustKnobRectangle(new Vector2(currentValue_x, currentValue_y));
            }
        }

        /// <summary>
        /// The plane is drawn first so the knob paints on top of it.
        /// </summary>
        public override void Draw(SpriteBatch spriteBatch)
        {
            // 绘制轴身
            spriteBatch.Draw(Monocle.Draw.Pixel.Texture.Texture_Safe, planeRectangle, Monocle.Draw.Pixel.ClipRect, planeColor);
            // 绘制滑块
            spriteBatch.Draw(Monocle.Draw.Pixel.Texture.Texture_Safe, knobRectangle, Monocle.Draw.Pixel.ClipRect, knobColor);
        }
    }

}
