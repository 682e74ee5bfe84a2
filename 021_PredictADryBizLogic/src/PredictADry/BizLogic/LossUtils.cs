
namespace PredictADry.BizLogic
{
    /// <summary>
    /// The part of DataManager for the losses on this device and the loss being worked on (the loss explorer); the screens that use it add its members.
    /// </summary>
    public partial class LossUtils
    {
        #region Fields
        private Losses _losses;
        #endregion

        public LossUtils(DataManager bridge)
        {
            Bridge = bridge;
        }

        public DataManager Bridge { get; private set; }

        #region Current loss
        /// <summary>
        /// The losses on this device, read once; the current loss is one of them.
        /// </summary>
        public Losses Losses
        {
            get
            {
                if (_losses == null)
                    _losses = new Losses(Bridge.DBFactory);
                return _losses;
            }
        }

        /// <summary>
        /// The loss being worked on; null while none is chosen.
        /// </summary>
        public Loss CurrentLoss
        {
            get { return Losses.CurrentRow; }
        }

        /// <summary>
        /// The global id of the loss being worked on; setting it chooses that loss.
        /// </summary>
        public string CurrentLossId
        {
            get { return CurrentLoss == null ? null : CurrentLoss.GlobalId; }
            set { Losses.SetCurrentRow(value); }
        }

        /// <summary>
        /// Reads the losses again (one was added, downloaded or removed) and makes the loss of this global id the current one.
        /// </summary>
        public void SetCurrentLoss(string globalId)
        {
            _losses = null;
            CurrentLossId = globalId;
        }
        #endregion

        #region Losses
        /// <summary>
        /// The stored loss of this global id, read afresh.
        /// </summary>
        public Loss GetLoss(string lossId)
        {
            return new Loss(lossId, Bridge.DBFactory);
        }
        #endregion
    }
}
