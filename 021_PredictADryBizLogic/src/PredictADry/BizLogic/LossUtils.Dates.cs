/*
 * Stores a loss's dates: most go into PadDate records looked up by loss id and code, and the loss
 * date goes on the Loss record itself. SaveDates calls SaveDate once per date code, and writes the
 * loss date between the inspection date and the target start date.
 */
using System;

namespace PredictADry.BizLogic
{
    public partial class LossUtils
    {
        /// <summary>
        /// Stores the dates of the loss (PadDate, by code; the date of the loss on the loss itself); a date left empty (the
        /// dry-out date also when 0001-01-01, which the dates screen gives for none) is cleared.
        /// </summary>
        public void SaveDates(string lossId, DateTime? insuredContactedDate, DateTime? firstOnsiteDate, DateTime? inspectionDate, DateTime? lossDate,
            DateTime? targetStartDate, DateTime? targetCompletionDate, DateTime? vendorReceivedDate, DateTime? dryoutConfirmDate, DateTime? completionDate)
        {
            SaveDate(lossId, Loss.CON_DATE_INSURED_CONTACTED, "InsuredContacted Date", insuredContactedDate);
            SaveDate(lossId, Loss.CON_DATE_FIRST_ONSITE, "Start Date", firstOnsiteDate);
            SaveDate(lossId, Loss.CON_DATE_INSPECTION, "Inspection Date", inspectionDate);
            // The loss date is stored on the loss row, so the loss is loaded and saved directly;
            // an empty string is passed when no date is given.
            Loss loss = new Loss(lossId, Bridge.DBFactory);
            loss.LossDate = lossDate.HasValue ? lossDate.Value.ToString() : string.Empty;
            loss.Save();
            SaveDate(lossId, Loss.CON_DATE_TARGET_START, "Target Start Date", targetStartDate);
            SaveDate(lossId, Loss.CON_DATE_TARGET_COMPLETION, "Target Completion Date", targetCompletionDate);
            SaveDate(lossId, Loss.CON_DATE_VENDOR_RECEIVED, "Vendor Received Date", vendorReceivedDate);
            // DateTime.MinValue is turned into null here, so that date is cleared the same way as
            // an empty one.
            SaveDate(lossId, Loss.CON_DATE_DRYOUT, "Dryout Confirm Date", dryoutConfirmDate == DateTime.MinValue ? null : dryoutConfirmDate);
            SaveDate(lossId, Loss.CON_DATE_COMPLETION, "Completion Date", completionDate);
        }

        private void SaveDate(string lossId, string code, string name, DateTime? date)
        {
            PadDate padDate = new PadDate(lossId, code, Bridge.DBFactory);
            // When there is no date and no stored record, there is nothing to clear, so no empty
            // record is created.
            if (padDate.NewRow && !date.HasValue)
                return;
            padDate.Name = name;
            // A cleared date keeps its record, which is marked inactive with an empty timestamp
            // instead of being deleted.
            padDate.Active = date.HasValue;
            padDate.TimeStamp = date.HasValue ? date.Value.ToString() : string.Empty;
            padDate.IsMaintainUpdateAndCreationUserInfo = true;
            padDate.Save();
        }
    }
}
