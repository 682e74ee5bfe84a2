/*
 * Keeps the signed-in user's identity and account settings as process-wide static properties that
 * other classes read directly. The static constructor calls Reset, so every string starts empty
 * and both flags start false. IsValid only reports whether Id is nonzero.
 */
using TORRERIO.Timecard.Data.TableClasses;

namespace TORRERIO.Timecard.Data
{
    public class CurrentTimecardUser
    {
        static CurrentTimecardUser()
        {
            Reset();
        }

        /// <summary>
        /// Puts every property back to its starting value, including Id = 0, so IsValid is false
        /// afterwards. Callers that build queries from FranId or PrimaryAccount then pass empty
        /// strings.
        /// </summary>
        public static void Reset()
        {
            Id = 0;
            UserId = string.Empty;
            TimecardChabikathi = string.Empty;
            Name = string.Empty;
            FranId = string.Empty;
            PrimaryAccount = string.Empty;
            IsSupervisor = false;
            ClientId = string.Empty;
            Locations = string.Empty;
            IsPasswordEncrypted = false;
            EncryptionType = string.Empty;
        }

        public static long Id { get; set; }

        public static bool IsValid
        {
            get
            {
                return !Id.Equals(0);
            }
        }
        public static string UserId { get; set; }

        public static string TimecardChabikathi { get; set; }

        public static string Name { get; set; }

        public static string FranId { get; set; }

        public static string PrimaryAccount { get; set; }

        public static bool IsPasswordEncrypted { get; set; }
        public static string EncryptionType { get; set; }

        public static bool IsSupervisor { get; set; }

        public static string ClientId { get; set; }
        public static string Locations { get; set; }
    }
}
