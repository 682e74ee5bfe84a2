namespace WPFWindow
{
    public enum WindowPopupBoxButton
    {
        OK = 0,
        OKCancel = 1,
        YesNoCancel = 3,
        YesNo = 4,
        Custom = 6
    }
}
