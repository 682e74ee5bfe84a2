namespace WPFWindow
{
    public enum DialogStyle
    {
        BASIC,
        ENHANCED,
        ENHANCEDTEXT,
        ENHANCEDTEXTWITHINSTRUCTIONS
    }
}
