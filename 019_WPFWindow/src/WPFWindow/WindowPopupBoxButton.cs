/*
 * Popup button sets have fixed numbers, and Ok and OkCancel alias OK and OKCancel, so each pair
 * compares equal.
 */
namespace WPFWindow
{
    public enum WindowPopupBoxButton
    {
        OK = 0,
        OKCancel = 1,
        YesNoCancel = 3,
        YesNo = 4,
        Custom = 6,
        Close = 7,
        Ok = OK,
        OkCancel = OKCancel
    }
}
