/*
 * Enumerates dialog style names; with no explicit numbers, C# numbers them from zero in
 * declaration order, so inserting a member shifts every later value.
 */
namespace WPFWindow
{
    public enum DialogStyle
    {
        BASIC,
        ENHANCED,
        ENHANCEDTEXT,
        ENHANCEDTEXTWITHINSTRUCTIONS,
        Aero,
        Alert,
        Custom,
        Default,
        DialogWithOutTitleMessage,
        Filled,
        Info,
        Inform,
        Modal,
        None,
        Normal,
        Popup,
        Reason,
        Std,
        UnboundOnly,
        Warning
    }
}
