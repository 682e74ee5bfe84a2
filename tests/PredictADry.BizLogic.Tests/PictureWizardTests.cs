/*
 * Tests what the picture wizard relies on, each against a database from StandInDatabase.Create
 * wrapped in a DataManager. xUnit builds a new instance for every test, so the constructor runs
 * once per test. One test zips a picture index and a picture in memory and checks that
 * ZipUtils.UnZipFileStream returns each entry's bytes keyed by its entry name. Another checks path
 * and character validation, the per-loss video count and the configurable video limit. The last
 * seeds a picture tag and runs its stored ENTITY_QUERY through EntityQueryResult with the loss,
 * type and code bound.
 */
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.IO.Compression;
using System.Text;
using Xunit;
using ZenveTo.DataLayer;
using ZenveTo.Tests.Shared;

namespace PredictADry.BizLogic.Tests
{
    /// <summary>
    /// What the picture wizard rests on: the archive of a loss's pictures that the service sends, the checks of the
    /// files it adds (path, video count) and the picture tags with their guideline queries.
    /// </summary>
    public class PictureWizardTests
    {
        /// <summary>
        /// Every row meant to be found uses this loss id, and rows under "OTHER" must be filtered
        /// out.
        /// </summary>
        private const string LossId = "LOSS-20";
        private readonly GenericDataFactory _db = StandInDatabase.Create();
        private readonly DataManager _data;

        public PictureWizardTests()
        {
            _data = new DataManager(_db);
            // Bridge is static and is assigned on every construction, so it refers to the
            // DataManager of the most recently built test instance.
            DataManager.Bridge = _data;
        }

        private void Execute(string sql, params object[] values)
        {
            IDbCommand command = _db.GetCommand(sql);
            for (int i = 0; i < values.Length; i++)
                _db.AddParameter(command, "@P" + i, values[i] is int ? DbType.Int32 : DbType.String, values[i]);
            _db.ExecuteNonQuery(command);
        }

        [Fact]
        public void TheServersPictureArchiveIsReadByFileName()
        {
            // The content is never interpreted; it only has to come back byte for byte.
            byte[] picture = { 137, 80, 78, 71, 1, 2, 3 };
            byte[] archive;
            using (MemoryStream stream = new MemoryStream())
            {
                // leaveOpen is true so the MemoryStream survives the archive's disposal. Disposing
                // the ZipArchive writes the central directory, so ToArray must run after this
                // block closes.
                using (ZipArchive zip = new ZipArchive(stream, ZipArchiveMode.Create, true))
                {
                    using (StreamWriter writer = new StreamWriter(zip.CreateEntry("PICTUREINFO.XML").Open()))
                        writer.Write("<PICTUREINFOS><PICTUREINFO><ID>P1</ID><FILENM>p1.png</FILENM></PICTUREINFO></PICTUREINFOS>");
                    using (Stream entry = zip.CreateEntry("p1.png").Open())
                        entry.Write(picture, 0, picture.Length);
                }
                archive = stream.ToArray();
            }

            // Both entries come back keyed by name, the XML index as well as the picture.
            Dictionary<string, byte[]> files = new ZipUtils().UnZipFileStream(archive);

            Assert.Equal(2, files.Count);
            Assert.Contains("<ID>P1</ID>", Encoding.ASCII.GetString(files["PICTUREINFO.XML"]));
            Assert.Equal(picture, files["p1.png"]);
        }

        [Fact]
        public void AddedFilesAreCheckedAndVideosCountedByLoss()
        {
            CommonDataUtils settings = _data.CommonDataUtils;
            // A rooted path in the temp folder passes, even with an upper-case extension and a
            // doubled dot before it.
            Assert.True(settings.Whitelist_Path_Validation(Path.Combine(Path.GetTempPath(), "kitchen.JPG")));
            Assert.True(settings.Whitelist_Path_Validation(Path.Combine(Path.GetTempPath(), "kitchen..png")));
            // A bare file name fails, and so do a path that climbs with "..", a .txt file, and a
            // name holding a NUL character.
            Assert.False(settings.Whitelist_Path_Validation("kitchen.jpg"));
            Assert.False(settings.Whitelist_Path_Validation(Path.Combine(Path.GetTempPath(), "..", "kitchen.jpg")));
            Assert.False(settings.Whitelist_Path_Validation(Path.Combine(Path.GetTempPath(), "notes.txt")));
            Assert.False(settings.ValidateCharacter("kit\0chen.jpg"));

            // Of the three rows, only V1 is both a video and of LossId, so the count is 1.
            Execute("INSERT INTO CAMERA_IMAGES (GUID_TX, LOSS_GUID, MEDIA_TYPE) VALUES (@P0, @P1, @P2)", "V1", LossId, ImageUtils.CON_VIDEO);
            Execute("INSERT INTO CAMERA_IMAGES (GUID_TX, LOSS_GUID, MEDIA_TYPE) VALUES (@P0, @P1, @P2)", "I1", LossId, ImageUtils.CON_PICTURE);
            Execute("INSERT INTO CAMERA_IMAGES (GUID_TX, LOSS_GUID, MEDIA_TYPE) VALUES (@P0, @P1, @P2)", "V2", "OTHER", ImageUtils.CON_VIDEO);
            Assert.Equal(1, settings.GetVideoCount(LossId));

            // The limit is 5 before any MaxVideoCount is saved. Once it is saved, the same
            // CommonDataUtils instance reports the new value straight away.
            Assert.Equal(5, settings.MaxVideoLimit);
            settings.SaveConfig("MaxVideoCount", "OPT", "2");
            Assert.Equal(2, settings.MaxVideoLimit);
        }

        [Fact]
        public void TagGuidelinesListTheLossesEntitiesTheyAskPicturesOf()
        {
            CommonDataUtils settings = _data.CommonDataUtils;
            // With no tag rows saved yet, the loss has no picture tags.
            Assert.False(settings.IsPictureTagsPresent(LossId));

            // The query also demands @Type = 'DRYAREA' and a non-empty @Code. It therefore returns
            // a row only if EntityQueryResult binds all three named parameters, @LossId, @Type and
            // @Code.
            Execute("INSERT INTO PICTURE_TAGS (TAG_CD, TAG_NM, ENTITY_TYPE, ENTITY_QUERY, SORT_NB) VALUES (@P0, @P1, @P2, @P3, 1)", "BEFORE", "Before",
                "DRYAREA", "SELECT GUID_TX FROM DRY_AREA WHERE PARENT_ID_TX IN (SELECT GUID_TX FROM DRY_LEVEL WHERE PARENT_ID_TX = @LossId) AND @Type = 'DRYAREA' AND @Code <> ''");
            Execute("INSERT INTO DRY_LEVEL (GUID_TX, PARENT_ID_TX, LEVEL_NM) VALUES (@P0, @P1, @P2)", "L1", LossId, "Main");
            Execute("INSERT INTO DRY_AREA (GUID_TX, PARENT_ID_TX, AREA_NM) VALUES (@P0, @P1, @P2)", "A1", "L1", "Kitchen");
            // A2 hangs under a level that is not the loss's, so it is excluded, leaving only A1.
            Execute("INSERT INTO DRY_AREA (GUID_TX, PARENT_ID_TX, AREA_NM) VALUES (@P0, @P1, @P2)", "A2", "OTHER-LEVEL", "Hall");

            Assert.True(settings.IsPictureTagsPresent(LossId));
            DataRow tag = settings.GetPictureTags().Rows[0];
            DataTable areas = settings.EntityQueryResult(tag["ENTITY_QUERY"].ToString(), LossId, tag["ENTITY_TYPE"].ToString(), tag["TAG_CD"].ToString());
            Assert.Single(areas.Rows);
            Assert.Equal("A1", areas.Rows[0][0].ToString());
            // Malformed SQL yields an empty table rather than an exception.
            Assert.Empty(settings.EntityQueryResult("SELECT FROM", LossId, "DRYAREA", "BEFORE").Rows);
        }
    }
}
