namespace PredictADry.BizLogic.Services
{
    /// <summary>
    /// The parts of the licence that a screen may find missing (ILoss.LicenceException), and the licence that the
    /// server gave (CommonDataUtils.GetLicenceStatus). The four parts are bits; the other names that the screens
    /// report stand for the part that their check tests, so that the home window's overlay names it and a key is
    /// accepted only when it holds that part.
    /// </summary>
    [System.Flags]
    public enum LicenceOptions
    {
        NONE = 0,
        MITIGATION = 1,
        ASSET = 2,
        CONTENT = 4,
        TIMECARD = 8,
        FullLicence = MITIGATION | ASSET | CONTENT | TIMECARD,

        // Screens checked against the mitigation part (Utils.IsMitigationInstalled)
        Mitigation = MITIGATION,
        Add = MITIGATION,
        AdvDry = MITIGATION,
        CalculationDatabased = MITIGATION,
        ConstructionCost = MITIGATION,
        EquipmentStatus = MITIGATION,
        Estimate = MITIGATION,
        HidehiddenitemsData = MITIGATION,
        HomeControl = MITIGATION,
        MitigateWPF = MITIGATION,
        Moisture = MITIGATION,
        PAD = MITIGATION,
        PICTURE = MITIGATION,
        VIEW_ONLY = MITIGATION,
        basic = MITIGATION,
        documentexplorer = MITIGATION,

        // Screens checked against the asset part (Utils.IsAssetInstalled)
        Asset = ASSET,
        PremiumLine = ASSET,
        ShadowAdjuster = ASSET,

        // Screens checked against the timecard part (Utils.IsTimecardInstalled)
        TimeClock = TIMECARD
    }
}
