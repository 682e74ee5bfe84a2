
using System;
using PredictADry.GlobalShare;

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

        /// <summary>
        /// A new loss of the signed-in user's franchise and primary account, dated today, not yet saved.
        /// </summary>
        public Loss NewLoss()
        {
            Loss loss = new Loss(Guid.NewGuid().ToString(), Bridge.DBFactory);
            loss.Row.FRANID = UserData.FranId ?? string.Empty;
            loss.Row.PRI_ACCT_CD = UserData.PrimaryAccount ?? string.Empty;
            loss.Row.LOSS_DT = DateTime.Today;
            return loss;
        }

        /// <summary>
        /// Deletes the loss of this global id with its contacts, their addresses and phones; it is no longer current.
        /// </summary>
        public void DeleteLoss(string lossId)
        {
            GetLoss(lossId).Remove();
            DataManager.DeleteOrphanRows(Bridge.DBFactory);
            if (lossId == CurrentLossId)
                CurrentLossId = null;
            _losses = null;
        }
        #endregion
    }
}
