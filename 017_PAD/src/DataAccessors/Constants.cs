/*
 * Collects the string, integer and resource-path constants the PAD UI shares, so status codes, the
 * TV_ keys, message-box captions and image locations are spelled in one place. It is a partial
 * class: the AlternateBackColor and AlternateForeColor properties are declared in another part,
 * alongside WindowFactory. Nested sealed classes group related integer indexes and image paths,
 * reached as Constants.TreeViewImageIndexes.Loss and so on.
 */
namespace PAD.DataAccessors
{
    public static partial class Constants
    {
        /// <summary>
        /// loss release status constants
        /// </summary>
        public const string LOSS_ASSIGN = "ASSIGN";
        public const string LOSS_ACCEPT = "ACCEPT";
        public const string LOSS_REJECT = "REJECT";
        public const string LOSS_FORWORD = "FORWORD";
        public const string LOSS_SEND = "SEND";
        public const string LOSS_RESCHEDULE = "RESCHEDULE";
        public const string LOSS_DELETE = "DELETE";

        /// <summary>
        /// The TV_ values are compared as exact text and do not always match the member names:
        /// TV_PRICING is "PRICE" and TV_EQUIPMENTS is "EQUIPMENT". Any code matching on them must
        /// use the values.
        /// </summary>
        public const string TV_LOSS = "LOSS";
        public const string TV_LEVEL = "LEVEL";
        public const string TV_AREA = "AREA";
        public const string TV_MITIGATION = "MITIGATION";
        public const string TV_FLOORPLAN = "FLOORPLAN";
        public const string TV_DRYCHEMBER = "DRYCHEMBER";
        public const string TV_ESTIMATE = "ESTIMATE";
        public const string TV_PRICING = "PRICE";
        public const string TV_REPORTS = "REPORTS";
        public const string TV_EQUIPMENTS = "EQUIPMENT";
        public const string TV_SIGNATURE = "SIGNATURE";
        public const string TV_LOSSPRICING = "LOSSPRICING";
        /// <summary>
        /// PADDataManager.ShowErrorMessage and ShowMessage pass these captions as the message-box
        /// title.
        /// </summary>
        public const string ERROR_CAPTION = "TORRERIO ERROR MESSAGE";
        public const string MESSAGEBOX_CAPTION = "TORRERIO MESSAGE";

        public const string LOSS_MITIGATION = "LOSSMITIGATION";

        /// <summary>
        /// Width and height are both 200, so the signature area is square.
        /// </summary>
        public const int SIGNATURE_WIDTH = 200;
        public const int SIGNATURE_HEIGHT = 200;

        public const string TV_DRYLEVEL = "DRYLEVEL";
        public const string TV_DRYAREA = "DRYAREA";

        /// <summary>
        /// These strings match the names of the .NET protected-configuration providers that can
        /// encrypt configuration sections.
        /// </summary>
        public const string RSA = "RSAProtectedConfigurationProvider";
        public const string DataProtection = "DataProtectionConfigurationProvider";

       
        /// <summary>
        /// WPF pack URI that addresses License.rtf, compiled as a resource in the PAD assembly.
        /// </summary>
        public const string LicenseDoc = "pack://application:,,,/PAD;component/Images/License.rtf";

        #region App Specific

        /// <summary>
        /// Image indexes run from 1 to 11, one per node kind, and no entry uses 0.
        /// </summary>
        public sealed class TreeViewImageIndexes
        {
            public const int Signature = 1;
            public const int FloorPlan = 2;
            public const int DryingChambers = 3;
            public const int Items = 4;
            public const int MoistureMapping = 5;
            public const int Equipments = 6;
            public const int Estimate = 7;
            public const int Pictures = 8;
            public const int Report = 9;
            public const int PADNotes = 10;
            public const int Loss = 11;
        }

        public sealed class MMExceptionIndices
        {
            public const int None = 0;
            public const int Missing = 1;
            public const int Increasing = 2;
            /// <summary>
            /// Both equals Missing (1) plus Increasing (2), so 3 is the bitwise OR of the two
            /// single conditions. NoRecords (4) is a separate state.
            /// </summary>
            public const int Both = 3;
            public const int NoRecords = 4;
        }

        public sealed class MMExceptionImages
        {
            /// <summary>
            /// MMMissing and Alert point to the same Alert.png resource, so both show the same
            /// image.
            /// </summary>
            public const string MMMissing = "pack://application:,,,/PAD;component/Images/Alert.png";
            public const string MMIncreasing = "pack://application:,,,/PAD;component/Images/MMIncreasing.png";
            public const string NoReading = "pack://application:,,,/PAD;component/Images/NoReading.png";
            public const string NoException = "pack://application:,,,/PAD;component/Images/MMNoExceptions.png";
            public const string Alert = "pack://application:,,,/PAD;component/Images/Alert.png";
            public const string MMGoalMet = "pack://application:,,,/PAD;component/Images/MMGoalMet.png";
        }
        #endregion
    }
}
