using ZenveTo.DataLayer;

namespace PredictADry.BizLogic
{
    public partial class Loss
    {
        /// <summary>
        /// The owner of the damaged property, whom the work authorizations name.
        /// </summary>
        public string OwnerName
        {
            get { return Row.GetDataRowColumnValue("OWNER_NM", string.Empty); }
        }

        /// <summary>
        /// The owner's e-mail address.
        /// </summary>
        public string Email
        {
            get { return Row.GetDataRowColumnValue("EMAIL", string.Empty); }
        }
    }
}
