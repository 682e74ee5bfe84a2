/*
 * Loads ROLODEX rows of one member type, ordered by name, with an optional extra filter whose
 * values are bound as @p0, @p1 in order.
 */
namespace TORRERIO.Timecard.Data.TableClasses
{
    using System.Data;
    using ZenveTo.BaseClasses;
    using ZenveTo.DataLayer;
    using TimecardDataModel;

    /// <summary>
    /// Rolodex members of one kind: all users, those of a franchise, or those under a parent member.
    /// </summary>
    public class Rolodexes : BFTableRows<Rolodex, ROLODEXDataTable, ROLODEXRow>
    {
        public Rolodexes() { }

        private Rolodexes(string condition, MemberTypes memberType, GenericDataFactory dbFactory, params string[] values) : base(dbFactory)
        {
            // The extra condition is pasted after the type test, so it must start with And, or be
            // empty as in GetUsers.
            var dbc = DBFactory.GetCommand(string.Format("Select ROLODEX.* From ROLODEX Where MemberType = @MemberType {0} Order By MemberName", condition));
            // The enum name is upper-cased, so User becomes USER, the form in which Rolodex.Add
            // stores types.
            DBFactory.AddParameter(dbc, "@MemberType", DbType.String, memberType.ToString().ToUpper());
            for (int i = 0; i < values.Length; i++)
                DBFactory.AddParameter(dbc, "@p" + i, DbType.String, values[i]);
            FillTable(dbc);
        }

        public static Rolodexes GetUsers(GenericDataFactory dbFactory)
        {
            return new Rolodexes(string.Empty, MemberTypes.User, dbFactory);
        }

        public static Rolodexes Get(string franId, string primaryAccount, MemberTypes memberType, GenericDataFactory dbFactory)
        {
            return new Rolodexes("And FranId = @p0 And PrimaryAccount = @p1", memberType, dbFactory, franId, primaryAccount);
        }

        /// <summary>
        /// Returns the members whose ParentId matches the value Rolodex.Add stored from the
        /// server's pid column.
        /// </summary>
        public static Rolodexes Get(string parentId, MemberTypes memberType, GenericDataFactory dbFactory)
        {
            return new Rolodexes("And ParentId = @p0", memberType, dbFactory, parentId);
        }
    }
}
