namespace Gartevik.Core.Base
{
    /// <summary>
    /// ScreenMode Enum
    /// </summary>
    public enum ScreenMode
    {
        /// <summary>
        /// None is 0, so it is the value of an unset ScreenMode.
        /// </summary>
        None, View, Create, Edit, New
    }
}
