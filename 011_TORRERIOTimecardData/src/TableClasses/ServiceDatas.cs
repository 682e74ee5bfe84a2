namespace TORRERIO.Timecard.Data.TableClasses
{
    using ZenveTo.BaseClasses;
    using ZenveTo.DataLayer;
    using TimecardDataModel;

    /// <summary>
    /// The queue of requests for the master service.
    /// </summary>
    public class ServiceDatas : BFTableRows<ServiceData, ServiceDataDataTable, ServiceDataRow>
    {
        public ServiceDatas() { }

        private ServiceDatas(GenericDataFactory dbFactory) : base(dbFactory)
        {
            FillTable("Select ServiceData.* From ServiceData Where IsNull(IsProcessed, 0) = 0 Order By TimeStamp");
        }

        /// <summary>
        /// The requests not sent yet, oldest first.
        /// </summary>
        public static ServiceDatas GetUnProcessed(GenericDataFactory dbFactory)
        {
            return new ServiceDatas(dbFactory);
        }

        /// <summary>
        /// Empties the queue; returns how many requests it held.
        /// </summary>
        public static int Clear(GenericDataFactory dbFactory)
        {
            return dbFactory.ExecuteNonQuery("Delete From ServiceData");
        }
    }
}
