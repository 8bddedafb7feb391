namespace Gartevik.Controls
{
    /// <summary>
    /// What a tapped CustomViewCell asks for: a text or a date.
    /// </summary>
    public enum CustomViewCellPromptType
    {
        Text,
        Date
    }
}
