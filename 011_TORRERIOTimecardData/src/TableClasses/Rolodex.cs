/*
 * Keeps the local copy of the server's member list in ROLODEX, one row per member per franchise
 * and primary account. For each row of the table the server sent, Add builds a ClientId from
 * primary account, franchise, type and id, loads the row with that id and overwrites its fields.
 * Sending the same member again therefore updates his row instead of adding a new one. The other
 * lookup finds a member by id, type and primary account.
 */
namespace TORRERIO.Timecard.Data.TableClasses
{
    using System;
    using System.Data;
    using ZenveTo.BaseClasses;
    using ZenveTo.Common.Utils;
    using ZenveTo.DataLayer;
    using TimecardDataModel;

    /// <summary>
    /// A member of the franchise's rolodex (ROLODEX), as the server lists it (GETMEMBERS): who may be clocked in on a work order.
    /// </summary>
    public class Rolodex : BFTableRow<ROLODEXRow, ROLODEXDataTable>
    {
        #region Override Methods

        /// <summary>
        /// Keyed on ClientId, with no transaction log and no creation or update user columns.
        /// </summary>
        public override void initialize()
        {
            this.AddKey("ClientId");

            this.TableName = this.Table.TableName;
            this.MaintainTransactionLog = false;
            this.IsMaintainUpdateAndCreationUserInfo = false;
        }

        public Rolodex() { }

        /// <summary>
        /// The ClientId is written back after SetRow, so a row not yet stored takes the composite
        /// id that Add builds, and Save does not replace it with a GUID.
        /// </summary>
        private Rolodex(string clientId, GenericDataFactory dbFactory) : base(dbFactory)
        {
            var dbc = DBFactory.GetCommand(string.Format("Select {0}.* From {0} Where {0}.ClientId = @ClientId", TableName));
            DBFactory.AddParameter(dbc, "@ClientId", DbType.String, clientId);
            SetRow(dbc);
            ClientId = clientId;
        }

        /// <summary>
        /// Unlike the ClientId lookup, this one leaves the row's fields as SetRow sets them.
        /// </summary>
        private Rolodex(long memberId, string memberType, string primaryAccount, GenericDataFactory dbFactory) : base(dbFactory)
        {
            var dbc = DBFactory.GetCommand(string.Format(@"Select {0}.* From {0} Where {0}.MemberId = @MemberId
                                                     And {0}.MemberType = @MemberType And {0}.PrimaryAccount = @PrimaryAccount", TableName));
            DBFactory.AddParameter(dbc, "@MemberId", DbType.Int64, memberId);
            DBFactory.AddParameter(dbc, "@MemberType", DbType.String, memberType);
            DBFactory.AddParameter(dbc, "@PrimaryAccount", DbType.String, primaryAccount);
            SetRow(dbc);
        }

        #endregion Override Methods

        #region Custom Properties

        public string ClientId
        {
            get { return DataUtil.GetDataRowColumnValue<String>(Row, "ClientId", String.Empty); }
            set { Row.ClientId = value; }
        }

        public long MemberId
        {
            get { return DataUtil.GetDataRowColumnValue<Int64>(Row, "MemberId", 0); }
            set { Row.MemberId = value; }
        }

        public string MemberType
        {
            get { return DataUtil.GetDataRowColumnValue<String>(Row, "MemberType", String.Empty); }
            set { Row.MemberType = value; }
        }

        public string MemberName
        {
            get { return DataUtil.GetDataRowColumnValue<String>(Row, "MemberName", String.Empty); }
            set { Row.MemberName = value; }
        }

        public string ParentId
        {
            get { return DataUtil.GetDataRowColumnValue<String>(Row, "ParentId", String.Empty); }
            set { Row.ParentId = value; }
        }

        public string FranId
        {
            get { return DataUtil.GetDataRowColumnValue<String>(Row, "FranId", String.Empty); }
            set { Row.FranId = value; }
        }

        public string PrimaryAccount
        {
            get { return DataUtil.GetDataRowColumnValue<String>(Row, "PrimaryAccount", String.Empty); }
            set { Row.PrimaryAccount = value; }
        }

        #endregion Custom Properties

        public override void Save()
        {
            // A GUID is given only to a new row with an empty ClientId; rows stored by Add already
            // carry their composite id.
            if (NewRow && String.IsNullOrEmpty(ClientId))
                ClientId = Guid.NewGuid().ToString();

            base.Save();
        }

        #region Static Methods

        public static Rolodex Get(string clientId, GenericDataFactory dbFactory)
        {
            return new Rolodex(clientId, dbFactory);
        }

        public static Rolodex Get(long memberId, string memberType, string primaryAccount, GenericDataFactory dbFactory)
        {
            return new Rolodex(memberId, memberType, primaryAccount, dbFactory);
        }

        /// <summary>
        /// Stores the members the server sent (columns id, tp, nm, pid, fid, pac); a member sent again is updated.
        /// Returns the errors met, empty when none.
        /// </summary>
        public static string Add(DataTable members, GenericDataFactory dbFactory)
        {
            var info = string.Empty;
            // A null table yields an empty result and stores nothing.
            if (members != null)
            {
                foreach (DataRow member in members.Rows)
                {
                    try
                    {
                        var memberId = DataUtil.GetDataRowColumnValue<long>(member, "id", 0);
                        var memberType = DataUtil.GetDataRowColumnValue<string>(member, "tp", string.Empty).Trim().ToUpper();
                        // Franchise id and primary account are trimmed and upper-cased like the
                        // type, so they are stored in one form; callers filtering with
                        // Rolodexes.Get should pass them the same way.
                        var franId = DataUtil.GetDataRowColumnValue<string>(member, "fid", string.Empty).Trim().ToUpper();
                        var primaryAccount = DataUtil.GetDataRowColumnValue<string>(member, "pac", string.Empty).Trim().ToUpper();

                        // The composite key makes a resend land on the same row: pac "ab", fid
                        // "f1", tp "user" and id 42 give "AB-F1-USER-42" each time.
                        var rolodex = Get(string.Format("{0}-{1}-{2}-{3}", primaryAccount, franId, memberType, memberId), dbFactory);
                        rolodex.MemberId = memberId;
                        rolodex.MemberType = memberType;
                        rolodex.MemberName = DataUtil.GetDataRowColumnValue<string>(member, "nm", string.Empty).Trim();
                        // The parent id is trimmed but keeps its case, unlike the other
                        // identifying columns.
                        rolodex.ParentId = DataUtil.GetDataRowColumnValue<string>(member, "pid", string.Empty).Trim();
                        rolodex.FranId = franId;
                        rolodex.PrimaryAccount = primaryAccount;
                        rolodex.Save();
                    }
                    catch (Exception exc)
                    {
                        Log.LogError(exc, dbFactory);
                        // Messages build up in brackets as in the crew import, and one failed row
                        // does not stop the others.
                        info = string.Format("{0} [{1}]", info, exc.Message).Trim();
                    }
                }
            }
            return info;
        }

        #endregion Static Methods
    }
}
