using System;
using PAD.Mitigation;
using PredictADry.BizLogic;

namespace PADViewModel
{
    /// <summary>
    /// The asset moves of a chamber's dry-out (the drying-chamber step): the equipment of the chamber's rooms moved to
    /// a truck ("VHCL"), the loss ("LOS") or a warehouse ("WHS") chosen by its barcode.
    /// </summary>
    public partial class AssetModel
    {
        /// <summary>
        /// The target loss; a loss chosen becomes the working loss (none chosen leaves it).
        /// </summary>
        public Loss SelectedLossItem
        {
            get { return new Loss(WorkingLossId, PADDataManager.DBFactory); }
            set { if (value != null) WorkingLossId = value.GlobalId; }
        }

        /// <summary>
        /// Chooses the target of this type by its barcode (a loss is the target loss itself).
        /// </summary>
        public void SetCurrentAssetTarget(string targetType, string barcode)
        {
            switch (targetType)
            {
                case "VHCL":
                    TargetType = AssetTargetType.Truck;
                    ReturnMessage<bool> truck = SaveContainer(barcode, "Target");
                    if (!truck.Status)
                        OnInvokeMessage(truck.TextMessage, MessageSensitivity.NonSatisfactory);
                    break;
                case "LOS":
                    TargetType = AssetTargetType.Loss;
                    break;
                case "WHS":
                    TargetType = AssetTargetType.Warehouse;
                    SaveInventoryContainer(barcode, "Target");
                    break;
            }
        }

        /// <summary>
        /// Moves the checked equipment of the dried-out chamber to the target of this type and barcode. The dry-out
        /// date and the comment are kept by the step with the chamber's dry-out.
        /// </summary>
        public void MoveDCAssets(string targetType, string barcode, string dryoutDate, string comment)
        {
            SetCurrentAssetTarget(targetType, barcode);
            SaveAll();
        }
    }
}
