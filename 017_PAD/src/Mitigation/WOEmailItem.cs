using PADViewModel;
using PredictADry.BizLogic;
using System;

namespace PAD.Mitigation
{
    public class WOEmailItem : PropertyBase
    {
        /// <summary>
        /// Current Work Order Email Table Item
        /// </summary>
        public WorkAuthEmail CurrentEmail { get; set; }

        /// <summary>
        /// To Secction of Email, This is not a guarentee subcompany email is valid before the email send.
        /// </summary>
        public string EmailTo { get; set; }
        /// <summary>
        /// Email From Secction of Email
        /// </summary>
        public string EmailFrom { get; set; }
        /// <summary>
        /// Email Cc Section of Email
        /// </summary>
        public string EmailCC { get; set; }
        /// <summary>
        /// Email Bcc Section of Email
        /// </summary>
        public string EmailBCC { get; set; }
        /// <summary>
        /// Email Subject Section of Email
        /// </summary>
        public string Subject { get; set; }
        /// <summary>
        /// Email Body Section of Email
        /// </summary>
        public string Body { get; set; }
        /// <summary>
        /// Date and time email created.
        /// Review of email in the modal doesn't change time.
        /// </summary>
        public DateTime TimeStamp { get; set; }
        /// <summary>
        /// Template ids for email in a comma seperated list.
        /// </summary>
        public string TemplateIds { get; set; }

        private bool _sendStatus = false;
        /// <summary>
        /// Set to true when the email is sent to subcomany.
        /// </summary>
        public bool SendStatus
        {
            get
            {
                return _sendStatus;
            }
            set
            {
                _sendStatus = value;
                OnPropertyChanged("SendStatus");
            }
        }
        private bool isChecked = false;
        public bool IsChecked
        {
            get
            {
                return isChecked;
            }
            set
            {
                isChecked = value;
                OnPropertyChanged("IsChecked");
            }
        }
    }
}
