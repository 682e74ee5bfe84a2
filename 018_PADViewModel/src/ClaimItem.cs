using PredictADry.BizLogic;

namespace PADViewModel
{
    /// <summary>
    /// A loss (claim) offered in a list: its id, its id on the master service, its name and owner.
    /// </summary>
    public class ClaimItem : PropertyBase
    {
        public ClaimItem() { }

        public ClaimItem(Loss loss)
        {
            Id = loss.GlobalId;
            LossId = loss.Row.LOSS_ID_NB.ToString();
            LossName = loss.LossName;
            ContactName = loss.OwnerName;
        }

        public string Id { get; set; }

        public string LossId { get; set; }

        public string LossName { get; set; }

        public string ContactName { get; set; }

        public override string ToString()
        {
            return LossName;
        }
    }
}
