using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using PredictADry.BizLogic;
using PredictADry.BizLogic.Services;
using PredictADry.GlobalShare;
using ZenveTo.BaseClasses;
using ZenveTo.DataLayer;
using ZenveTo.ServiceUtils;
using Model = PredictADry.BizLogic.PredictADryDataModel;

namespace PredictADry.AssetTracking.BizLogic
{
    #region Row classes
    /// <summary>
    /// A holder of assets (table CONTENT_HOLDER): a truck, a warehouse (inventory) or a box, with its barcode.
    /// </summary>
    public class ContentHolder : BFTableRow<Model.CONTENT_HOLDERRow, Model.CONTENT_HOLDERDataTable>
    {
        public override void initialize()
        {
            AddKey("GUID_TX");
            MaintainTransactionLog = false;
            IsMaintainUpdateAndCreationUserInfo = false;
        }

        public ContentHolder() { }

        public ContentHolder(GenericDataFactory dbFactory) : base(dbFactory) { }
    }

    /// <summary>
    /// An asset (table CONTENT_HOLDER_DETAILS): its barcode, its kind, and where it is (REF_TYPE, REF_ID).
    /// </summary>
    public class Asset : BFTableRow<Model.CONTENT_HOLDER_DETAILSRow, Model.CONTENT_HOLDER_DETAILSDataTable>
    {
        public override void initialize()
        {
            AddKey("GUID_TX");
            MaintainTransactionLog = false;
            IsMaintainUpdateAndCreationUserInfo = false;
        }

        public Asset() { }

        public Asset(GenericDataFactory dbFactory) : base(dbFactory) { }
    }
    #endregion

    /// <summary>
    /// Asset tracking: the franchise's holders and assets, synchronised with the master service (GETASSETS), and the
    /// moves of assets between trucks, warehouses, losses and employees, which wait on this device until they are sent
    /// (ASSETTRANSFER).
    /// </summary>
    public class AssetTrackingUtil
    {
        #region Constants
        public const string CON_TRUCK = "TRUCK";
        public const string CON_WAREHOUSE = "WAREHOUSE";
        public const string CON_LOSS = "LOSS";
        public const string CON_EMPLOYEE = "EMPLOYEE";
        public const string CON_COMMERCIAL = "COMMERCIAL";
        public const string CON_BOX = "BOX";
        private const string CON_DOWNLOAD_ASSETS = "GETASSETS";
        private const string CON_UPLOAD_TRANSFERS = "ASSETTRANSFER";
        #endregion

        public AssetTrackingUtil(DataManager bridge)
        {
            Bridge = bridge;
        }

        public DataManager Bridge { get; private set; }

        #region Reading
        /// <summary>
        /// The holders of a type (TRUCK, WAREHOUSE ...), by name.
        /// </summary>
        public List<ContentHolder> GetHolders(string holderType)
        {
            return Rows<ContentHolder, Model.CONTENT_HOLDERDataTable, Model.CONTENT_HOLDERRow>(
                "SELECT * FROM CONTENT_HOLDER WHERE HOLDER_TYPE = @p0 AND ACTIVE = 1 ORDER BY HOLDER_NM", holderType);
        }

        /// <summary>
        /// The holder of a barcode, or null.
        /// </summary>
        public ContentHolder GetHolder(string barcode)
        {
            return Rows<ContentHolder, Model.CONTENT_HOLDERDataTable, Model.CONTENT_HOLDERRow>("SELECT * FROM CONTENT_HOLDER WHERE BARCODE = @p0", barcode).FirstOrDefault();
        }

        /// <summary>
        /// The franchise's assets (those with a barcode, not a loss's contents) at a place: a holder's id, a loss's global
        /// id or an employee's id.
        /// </summary>
        public List<Asset> GetAssets(string refType, string refId)
        {
            return Rows<Asset, Model.CONTENT_HOLDER_DETAILSDataTable, Model.CONTENT_HOLDER_DETAILSRow>(
                "SELECT * FROM CONTENT_HOLDER_DETAILS WHERE REF_TYPE = @p0 AND REF_ID = @p1 AND IsNull(BARCODE, '') <> '' AND ACTIVE = 1 ORDER BY ITEM_NM", refType, refId);
        }

        /// <summary>
        /// The asset of a barcode, or null.
        /// </summary>
        public Asset GetAsset(string barcode)
        {
            return Rows<Asset, Model.CONTENT_HOLDER_DETAILSDataTable, Model.CONTENT_HOLDER_DETAILSRow>("SELECT * FROM CONTENT_HOLDER_DETAILS WHERE BARCODE = @p0", barcode).FirstOrDefault();
        }

        /// <summary>
        /// The moves not yet sent to the master service.
        /// </summary>
        public List<Asset> GetPendingTransfers()
        {
            return Rows<Asset, Model.CONTENT_HOLDER_DETAILSDataTable, Model.CONTENT_HOLDER_DETAILSRow>("SELECT * FROM CONTENT_HOLDER_DETAILS WHERE SERVER_STATUS = 0 ORDER BY TIMESTAMP");
        }
        #endregion

        #region Moving
        /// <summary>
        /// Moves the assets of these barcodes to a place; each move waits to be sent. The result's value is the number
        /// moved; barcodes of no known asset are named in its message.
        /// </summary>
        public ReturnMessage<int> TransferAssets(IEnumerable<string> barcodes, string refType, string refId)
        {
            ReturnMessage<int> result = new ReturnMessage<int>();
            List<string> unknown = new List<string>();
            foreach (string barcode in barcodes.Select(b => b.Trim()).Distinct())
            {
                Asset asset = GetAsset(barcode);
                if (asset == null)
                {
                    unknown.Add(barcode);
                    continue;
                }
                asset.Row.REF_TYPE = refType;
                asset.Row.REF_ID = refId;
                asset.Row.USER_ID = UserData.UserId;
                asset.Row.TIMESTAMP = DateTime.Now;
                asset.Row.SERVER_STATUS = false;
                asset.Save();
                result.ReturnValue++;
            }
            result.Status = unknown.Count == 0;
            result.TextMessage = unknown.Count == 0 ? string.Empty : "Unknown asset barcode(s): " + string.Join(", ", unknown);
            return result;
        }

        /// <summary>
        /// Sends the waiting moves and contents items (assets: id, bc, nm, rtp, rid, pid the box, dmg, uid, ts); once the
        /// service has them they are no longer waiting.
        /// </summary>
        public ReturnMessage<int> SendToServer()
        {
            ReturnMessage<int> result = new ReturnMessage<int>();
            List<Asset> pending = GetPendingTransfers();
            if (pending.Count == 0)
            {
                result.Status = true;
                return result;
            }
            DataTable moves = new DataTable("assets");
            foreach (string column in new[] { "id", "bc", "nm", "rtp", "rid", "pid", "dmg", "uid", "ts" })
                moves.Columns.Add(column, typeof(string));
            foreach (Asset asset in pending)
                moves.Rows.Add(asset.Row.GUID_TX, asset.Row.BARCODE, asset.Row.ITEM_NM, asset.Row.REF_TYPE, asset.Row.REF_ID, asset.Row.PARENT_ID,
                    asset.Row.DAMAGED.ToString(), asset.Row.USER_ID.ToString(), asset.Row.TIMESTAMP.ToString("o"));

            ServiceHandlerUtil handler = Bridge.ServiceHandler;
            handler.SetServiceHeader(CON_UPLOAD_TRANSFERS);
            handler.Body = new DataString(moves, XmlWriteMode.IgnoreSchema);
            result.Status = handler.ProcessService();
            result.TextMessage = handler.Message;
            if (result.Status)
                foreach (Asset asset in pending)
                {
                    asset.Row.SERVER_STATUS = true;
                    asset.Save();
                    result.ReturnValue++;
                }
            return result;
        }

        /// <summary>
        /// Downloads the franchise's holders (holders: id, nm, bc, tp), assets (assets: id, nm, bc, rtp, rid, ccd, cnm) and
        /// the catalogue of commercial items (comitems: id, nm, desc, tp, stp) into this device; an asset whose move still
        /// waits to be sent keeps the place it was moved to. The boxes of the losses' contents, which are made on this device, stay.
        /// </summary>
        public ReturnMessage<int> SyncAssets()
        {
            ReturnMessage<int> result = new ReturnMessage<int>();
            ServiceHandlerUtil handler = Bridge.ServiceHandler;
            handler.SetServiceHeader(CON_DOWNLOAD_ASSETS);
            handler.Body = string.Empty;
            result.Status = handler.ProcessService();
            result.TextMessage = handler.Message;
            if (!result.Status)
                return result;

            DataSet data = handler.ReturnDataset;
            GenericDataFactory db = Bridge.DBFactory;
            db.ExecuteNonQuery(Command("DELETE FROM CONTENT_HOLDER WHERE HOLDER_TYPE <> @p0", CON_BOX));
            if (data.Tables.Contains("holders"))
                foreach (DataRow row in data.Tables["holders"].Rows)
                {
                    IDbCommand command = Command("INSERT INTO CONTENT_HOLDER (GUID_TX, HOLDER_NM, BARCODE, HOLDER_TYPE, FRANID, PRI_ACCT_CD, ACTIVE) VALUES (@p0, @p1, @p2, @p3, @p4, @p5, 1)",
                        row["id"], row["nm"], row["bc"], row["tp"], handler.Header.FranId, handler.Header.PrimaryAccount);
                    db.ExecuteNonQuery(command);
                }
            if (data.Tables.Contains("comitems"))
            {
                db.ExecuteNonQuery("DELETE FROM COMMERCIAL_ITEM");
                foreach (DataRow row in data.Tables["comitems"].Rows)
                    db.ExecuteNonQuery(Command("INSERT INTO COMMERCIAL_ITEM (ID, NAME, DESCRIPTION, TYPE, SUBTYPE) VALUES (@p0, @p1, @p2, @p3, @p4)",
                        row["id"], row["nm"], row["desc"], row["tp"], row["stp"]));
            }
            HashSet<string> waiting = new HashSet<string>(GetPendingTransfers().Select(a => a.Row.GUID_TX));
            if (data.Tables.Contains("assets"))
                foreach (DataRow row in data.Tables["assets"].Rows)
                {
                    string id = row["id"].ToString().Trim();
                    if (waiting.Contains(id))
                        continue;
                    Asset asset = Rows<Asset, Model.CONTENT_HOLDER_DETAILSDataTable, Model.CONTENT_HOLDER_DETAILSRow>("SELECT * FROM CONTENT_HOLDER_DETAILS WHERE GUID_TX = @p0", id)
                        .FirstOrDefault() ?? new Asset(db);
                    asset.Row.GUID_TX = id;
                    asset.Row.ITEM_NM = row["nm"].ToString();
                    asset.Row.BARCODE = row["bc"].ToString().Trim();
                    asset.Row.REF_TYPE = row["rtp"].ToString().Trim();
                    asset.Row.REF_ID = row["rid"].ToString().Trim();
                    asset.Row.ENTITY_CATEGORY_CD = row["ccd"].ToString();
                    asset.Row.ENTITY_CATEGORY_NM = row["cnm"].ToString();
                    asset.Row.FRANID = handler.Header.FranId;
                    asset.Row.PRI_ACCT_CD = handler.Header.PrimaryAccount;
                    asset.Row.SERVER_STATUS = true;
                    asset.Row.ACTIVE = true;
                    asset.Save();
                    result.ReturnValue++;
                }
            return result;
        }
        #endregion

        #region Contents
        /// <summary>
        /// The boxes of a loss's contents.
        /// </summary>
        public List<ContentHolder> GetContentHolders(string lossId)
        {
            return Rows<ContentHolder, Model.CONTENT_HOLDERDataTable, Model.CONTENT_HOLDERRow>(
                "SELECT * FROM CONTENT_HOLDER WHERE HOLDER_TYPE = @p0 AND REF_ID = @p1 AND ACTIVE = 1 ORDER BY HOLDER_NM", CON_BOX, lossId);
        }

        /// <summary>
        /// The items of a loss's contents (those without a barcode), by name.
        /// </summary>
        public List<Asset> GetContentItems(string lossId)
        {
            return Rows<Asset, Model.CONTENT_HOLDER_DETAILSDataTable, Model.CONTENT_HOLDER_DETAILSRow>(
                "SELECT * FROM CONTENT_HOLDER_DETAILS WHERE REF_TYPE = @p0 AND REF_ID = @p1 AND IsNull(BARCODE, '') = '' AND ACTIVE = 1 ORDER BY ITEM_NM", CON_LOSS, lossId);
        }

        /// <summary>
        /// Adds a box for a loss's contents; a barcode that a holder already has is refused.
        /// </summary>
        public ReturnMessage<ContentHolder> AddContentHolder(string lossId, string name, string barcode, string note)
        {
            ReturnMessage<ContentHolder> result = new ReturnMessage<ContentHolder>();
            if (string.IsNullOrWhiteSpace(name) || (!string.IsNullOrWhiteSpace(barcode) && GetHolder(barcode.Trim()) != null))
            {
                result.TextMessage = string.IsNullOrWhiteSpace(name) ? "Enter the box's name." : "The barcode " + barcode.Trim() + " is already in use.";
                return result;
            }
            ContentHolder box = new ContentHolder(Bridge.DBFactory);
            box.Row.GUID_TX = Guid.NewGuid().ToString();
            box.Row.HOLDER_NM = name.Trim();
            box.Row.BARCODE = (barcode ?? string.Empty).Trim();
            box.Row.HOLDER_TYPE = CON_BOX;
            box.Row.REF_ID = lossId;
            box.Row.NOTE_TX = note;
            box.Row.FRANID = UserData.FranId;
            box.Row.PRI_ACCT_CD = UserData.PrimaryAccount;
            box.Row.ACTIVE = true;
            box.Save();
            result.ReturnValue = box;
            result.Status = true;
            return result;
        }

        /// <summary>
        /// Adds an item (its description) to a loss's contents, in a box (or none), damaged or not; it waits to be sent like a move.
        /// </summary>
        public Asset AddContentItem(string lossId, string boxId, string name, bool damaged)
        {
            Asset item = new Asset(Bridge.DBFactory);
            item.Row.GUID_TX = Guid.NewGuid().ToString();
            item.Row.ITEM_NM = name;
            item.Row.REF_TYPE = CON_LOSS;
            item.Row.REF_ID = lossId;
            item.Row.PARENT_ID = boxId;
            item.Row.DAMAGED = damaged;
            item.Row.FRANID = UserData.FranId;
            item.Row.PRI_ACCT_CD = UserData.PrimaryAccount;
            item.Row.USER_ID = UserData.UserId;
            item.Row.TIMESTAMP = DateTime.Now;
            item.Row.SERVER_STATUS = false;
            item.Row.ACTIVE = true;
            item.Save();
            return item;
        }
        #endregion

        #region Helpers
        private IDbCommand Command(string sql, params object[] values)
        {
            IDbCommand command = Bridge.DBFactory.GetCommand(sql);
            for (int i = 0; i < values.Length; i++)
                Bridge.DBFactory.AddParameter(command, "@p" + i, DbType.String, values[i] == null ? string.Empty : values[i].ToString().Trim());
            return command;
        }

        private List<TItem> Rows<TItem, TTable, TRow>(string sql, params object[] values)
            where TItem : BFTableRow<TRow, TTable>, new()
            where TTable : DataTable, new()
            where TRow : DataRow
        {
            BFTableRows<TItem, TTable, TRow> rows = new BFTableRows<TItem, TTable, TRow>(Bridge.DBFactory);
            rows.FillTable(Command(sql, values));
            return rows.ToList();
        }
        #endregion
    }
}
