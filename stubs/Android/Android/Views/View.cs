// Stand-in for Android.Views.View, Window and their flag enums of Mono.Android: what a screen's views
// and window keep (background, padding, status bar colour and flags) on this headless device.
using System;
using Android.Content;
using Android.Graphics.Drawables;

namespace Android.Views
{
    [Flags]
    public enum StatusBarVisibility
    {
        Visible = 0,
    }

    [Flags]
    public enum SystemUiFlags
    {
        Visible = 0,
        /// <summary>
        /// Dark status bar icons, for a light status bar.
        /// </summary>
        LightStatusBar = 0x2000,
    }

    [Flags]
    public enum WindowManagerFlags
    {
        /// <summary>
        /// The status bar is see-through and ignores the status bar colour.
        /// </summary>
        TranslucentStatus = 0x04000000,
        /// <summary>
        /// The window draws the system bars' backgrounds (in the status bar colour).
        /// </summary>
        DrawsSystemBarBackgrounds = unchecked((int)0x80000000),
    }

    /// <summary>
    /// A view on the screen.
    /// </summary>
    public class View : Java.Lang.Object
    {
        public View(Context context)
        {
            Context = context;
        }

        public Context Context { get; }

        public StatusBarVisibility SystemUiVisibility { get; set; }

        public Drawable Background { get; private set; }

        public int PaddingLeft { get; private set; }
        public int PaddingTop { get; private set; }
        public int PaddingRight { get; private set; }
        public int PaddingBottom { get; private set; }

        public void SetBackground(Drawable background)
        {
            Background = background;
        }

        public void SetBackgroundColor(Graphics.Color color)
        {
            Background = new ColorDrawable(color);
        }

        public void SetPadding(int left, int top, int right, int bottom)
        {
            PaddingLeft = left;
            PaddingTop = top;
            PaddingRight = right;
            PaddingBottom = bottom;
        }
    }

    /// <summary>
    /// An activity's window: its flags, status bar colour and root view.
    /// </summary>
    public class Window : Java.Lang.Object
    {
        public Window(Context context)
        {
            DecorView = new View(context);
            Flags = WindowManagerFlags.TranslucentStatus;
        }

        /// <summary>
        /// The window's root view.
        /// </summary>
        public View DecorView { get; }

        public WindowManagerFlags Flags { get; private set; }

        /// <summary>
        /// The status bar colour last set.
        /// </summary>
        public Graphics.Color StatusBarColor { get; private set; }

        public void SetStatusBarColor(Graphics.Color color)
        {
            StatusBarColor = color;
        }

        public void AddFlags(WindowManagerFlags flags)
        {
            Flags |= flags;
        }

        public void ClearFlags(WindowManagerFlags flags)
        {
            Flags &= ~flags;
        }
    }
}
