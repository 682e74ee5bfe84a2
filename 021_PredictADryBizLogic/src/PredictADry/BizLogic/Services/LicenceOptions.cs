namespace PredictADry.BizLogic.Services
{
    /// <summary>
    /// The parts of the licence that a screen may find missing (ILoss.LicenceException); the screens use each of
    /// these names.
    /// </summary>
    public enum LicenceOptions
    {
        ASSET,
        Add,
        AdvDry,
        Asset,
        CONTENT,
        CalculationDatabased,
        ConstructionCost,
        EquipmentStatus,
        Estimate,
        FullLicence,
        HidehiddenitemsData,
        HomeControl,
        MITIGATION,
        MitigateWPF,
        Mitigation,
        Moisture,
        NONE,
        PAD,
        PICTURE,
        PremiumLine,
        ShadowAdjuster,
        TIMECARD,
        TimeClock,
        VIEW,
        VIEW_ONLY,
        basic,
        documentexplorer
    }
}
