namespace PredictADry.GlobalShare
{
    /// <summary>
    /// The signed-in user, shared by every screen: set by UserManagement when a sign-in succeeds or a user row
    /// is taken over (UpdateUserData), cleared on log-out.
    /// </summary>
    public static class UserData
    {
        public static long UserId { get; set; }

        public static string Username { get; set; }

        /// <summary>
        /// The user's password, Base64-encoded.
        /// </summary>
        public static string UserChabikathi { get; set; }

        public static string FranId { get; set; }

        public static string PrimaryAccount { get; set; }

        public static string FullName { get; set; }

        public static string Email { get; set; }

        public static string PhoneNumber { get; set; }

        /// <summary>
        /// The franchises the user may work for, comma separated.
        /// </summary>
        public static string FranList { get; set; }

        public static string LicenceNumber { get; set; }

        public static string AccessToken { get; set; }
    }
}
