-- Creates the program's database. 013 TORRERIO.InstallDB runs it batch by batch (split on GO lines) on a
-- connection to master when the database does not exist yet, then patches it with 1.sql, 2.sql, ... up to the
-- version in VersionInfo.xml.
CREATE DATABASE [MICAWIN]
GO
USE [MICAWIN]
GO
CREATE TABLE [dbo].[DatabaseVersion](
	[VersionNo] [int] NULL,
	[UpdateDate] [datetime] NULL
)
GO
INSERT INTO [dbo].[DatabaseVersion] ([VersionNo], [UpdateDate]) VALUES (317, GETDATE())
GO
CREATE TABLE [dbo].[UserConfigurations](
	[USER_ID] [nvarchar](100) NULL,
	[TYPE] [nvarchar](50) NULL,
	[CONFIG_VALUE] [nvarchar](max) NULL
)
GO
-- Floor plans (005 ZenveTo.FloorPlanner.DataUtil): every drawn object of a level is a FloorObject row (Type names the
-- object), its settings are name/value rows in FloorObjectProperties and its walls are FloorObjectWalls rows.
CREATE TABLE [dbo].[FloorObject](
	[UniqueId] [nvarchar](50) NOT NULL PRIMARY KEY,
	[ParentId] [nvarchar](50) NULL,
	[FloorId] [nvarchar](50) NULL,
	[Type] [nvarchar](50) NULL,
	[Name] [nvarchar](255) NULL,
	[Description] [nvarchar](max) NULL,
	[LeftValue] [real] NULL,
	[TopValue] [real] NULL,
	[Width] [real] NULL,
	[Length] [real] NULL,
	[Height] [real] NULL,
	[Active] [bit] NULL,
	[CREATION_USER_ID] [bigint] NULL,
	[UPDATE_USER_ID] [bigint] NULL,
	[CREATION_DT] [datetime] NULL,
	[UPDATE_DT] [datetime] NULL
)
GO
CREATE TABLE [dbo].[FloorObjectProperties](
	[ParentId] [nvarchar](50) NOT NULL,
	[PropertyName] [nvarchar](100) NOT NULL,
	[PropertyValue] [nvarchar](max) NULL,
	[FloorId] [nvarchar](50) NULL,
	[Active] [bit] NULL,
	[CREATION_USER_ID] [bigint] NULL,
	[UPDATE_USER_ID] [bigint] NULL,
	[CREATION_DT] [datetime] NULL,
	[UPDATE_DT] [datetime] NULL,
	PRIMARY KEY ([ParentId], [PropertyName])
)
GO
CREATE TABLE [dbo].[FloorObjectWalls](
	[UniqueId] [nvarchar](50) NOT NULL PRIMARY KEY,
	[ParentId] [nvarchar](50) NULL,
	[FloorId] [nvarchar](50) NULL,
	[WallType] [nvarchar](50) NULL,
	[X1] [real] NULL,
	[Y1] [real] NULL,
	[X2] [real] NULL,
	[Y2] [real] NULL,
	[Width] [real] NULL,
	[WallIndex] [int] NULL,
	[Active] [bit] NULL,
	[CREATION_USER_ID] [bigint] NULL,
	[UPDATE_USER_ID] [bigint] NULL,
	[CREATION_DT] [datetime] NULL,
	[UPDATE_DT] [datetime] NULL
)
GO
CREATE TABLE [dbo].[MoistureMappingPoints](
	[UniqueId] [nvarchar](50) NOT NULL PRIMARY KEY,
	[ParentId] [nvarchar](50) NULL,
	[ParentType] [nvarchar](50) NULL,
	[Point_Tx] [nvarchar](20) NULL,
	[X] [float] NULL,
	[Y] [float] NULL,
	[Height] [float] NULL,
	[Height_Tx] [nvarchar](20) NULL,
	[ContentId] [bigint] NULL,
	[ContentName] [nvarchar](100) NULL,
	[MaterialUnit] [nvarchar](20) NULL,
	[PEMC] [float] NULL,
	[STANDARD_EMC] [float] NULL,
	[PMETERID] [nvarchar](50) NULL,
	[Active] [bit] NULL,
	[Removed] [bit] NULL,
	[CREATION_USER_ID] [bigint] NULL,
	[UPDATE_USER_ID] [bigint] NULL,
	[CREATION_DT] [datetime] NULL,
	[UPDATE_DT] [datetime] NULL
)
GO
CREATE TABLE [dbo].[AreaTypes](
	[AreaTypeId] [nvarchar](50) NOT NULL PRIMARY KEY,
	[AreaName] [nvarchar](100) NULL,
	[AreaDescription] [nvarchar](255) NULL,
	[Active] [bit] NULL
)
GO
CREATE TABLE [dbo].[Segments](
	[UniqueId] [nvarchar](50) NOT NULL PRIMARY KEY,
	[ParentId] [nvarchar](50) NULL,
	[FloorId] [nvarchar](50) NULL,
	[SegmentType] [nvarchar](50) NULL,
	[Segment] [nvarchar](max) NULL,
	[Active] [bit] NULL
)
GO
-- The program's tables that the floor-plan queries join (the columns those queries use).
CREATE TABLE [dbo].[LOSS](
	[GUID_TX] [nvarchar](50) NOT NULL PRIMARY KEY,
	[FRANID] [nvarchar](50) NULL,
	[PRI_ACCT_CD] [nvarchar](50) NULL,
	[LOSS_NM] [nvarchar](200) NULL,
	[LOSS_ID_NB] [bigint] NULL,
	[LOSS_DT] [datetime] NULL,
	[CLAIM_NB] [nvarchar](100) NULL,
	[CAUSE_TX] [nvarchar](500) NULL,
	[JOB_TYPE] [nvarchar](50) NULL,
	[ASSIGNMENTTYPE] [nvarchar](100) NULL,
	[CLAIM_SOURCE] [nvarchar](100) NULL,
	[TIME_ZONE] [nvarchar](100) NULL,
	[CONTACT_NM] [nvarchar](500) NULL,
	[CONTACT_EMAIL_TX] [nvarchar](500) NULL,
	[INSURANCE_NM] [nvarchar](200) NULL,
	[ADDRESS_TX] [nvarchar](500) NULL,
	[ADDRESS_CITY_NM] [nvarchar](200) NULL,
	[ADDRESS_STATE_NM] [nvarchar](200) NULL,
	[ADDRESS_ZIP_CD] [nvarchar](100) NULL,
	[ADDRESS_COUNTRY_NM] [nvarchar](100) NULL,
	[PHONE_NB] [nvarchar](100) NULL,
	[PHONE_EXT] [nvarchar](50) NULL,
	[WORK_PHONE_NB] [nvarchar](100) NULL,
	[WORK_PHONE_EXT] [nvarchar](50) NULL,
	[OTHER_PHONE_NB] [nvarchar](100) NULL,
	[OTHER_PHONE_EXT] [nvarchar](50) NULL,
	[ISDATAENCRYPTED] [bit] NULL,
	[ENCRYPTIONLEVEL] [nvarchar](20) NULL,
	[MOLD_PRESENT] [bit] NULL,
	[SETTING] [int] NULL,
	[LOSS_LOCK] [bit] NULL,
	[EXACTIMATE_IN] [bit] NULL,
	[DIRTY] [bit] NULL,
	[ISSERVERUPDATEAVAILABLE] [bit] NULL,
	[VERSION_ID_NB] [bigint] NULL,
	[CLS_ID_NB] [int] NULL,
	[CAT_ID_NB] [int] NULL,
	[CLASS_FACTOR] [float] NULL,
	[BOD_INDEX] [float] NULL,
	[BOD_FACTOR] [float] NULL,
	[BC_INDEX] [float] NULL,
	[BC_FACTOR] [float] NULL,
	[HVAC_INDEX] [float] NULL,
	[HVAC_FACTOR] [float] NULL,
	[TBE_INDEX] [float] NULL,
	[TBE_FACTOR] [float] NULL,
	[WC_INDEX] [float] NULL,
	[WEATHER_FACTOR] [float] NULL,
	[DTL_DEHHU_CALC] [bit] NULL,
	[VIDEO_COUNT] [int] NULL
)
GO
CREATE TABLE [dbo].[DRY_LEVEL](
	[GUID_TX] [nvarchar](50) NOT NULL PRIMARY KEY,
	[PARENT_ID_TX] [nvarchar](50) NULL,
	[ACTIVE] [bit] NULL,
	[LEVEL_NM] [nvarchar](100) NULL,
	[LEVEL_DESC] [nvarchar](255) NULL,
	[SKETCH_DATA] [nvarchar](max) NULL,
	[SKETCH_XAML] [nvarchar](max) NULL,
	[SKETCH_IMAGE] [varbinary](max) NULL
)
GO
CREATE TABLE [dbo].[DRY_AREA](
	[AREA_ID_NB] [bigint] IDENTITY(1,1) NOT NULL PRIMARY KEY,
	[GUID_TX] [nvarchar](50) NULL,
	[PARENT_ID_TX] [nvarchar](50) NULL,
	[AREA_NM] [nvarchar](100) NULL,
	[CLS_ID_NB] [int] NULL,
	[CAT_ID_NB] [int] NULL,
	[ACTIVE] [bit] NULL,
	[AREA_SQ_FEET_DC] [float] NULL,
	[AREA_LN_FEET_DC] [float] NULL,
	[AREA_CB_FEET_DC] [float] NULL,
	[AREA_AFFECTED_SQ_FEET] [real] NULL,
	[AREA_AFFECTED_LN_FEET] [real] NULL,
	[AFF_SQ_FT_PERCENT_DC] [real] NULL,
	[AFF_LN_FT_PERCENT_DC] [real] NULL,
	[AREA_OBST_NB] [int] NULL,
	[FLOOR_SQFT] [float] NULL,
	[CEIL_SQFT] [float] NULL,
	[WALL_SQFT] [float] NULL,
	[LOWER_WALL_SQFT] [float] NULL,
	[TOT_SQFT] [float] NULL,
	[FLOOR_AFF_SQFT_DC] [float] NULL,
	[FLOOR_AFF_SQFT_PER] [float] NULL,
	[CEIL_AFF_SQFT_DC] [float] NULL,
	[CEIL_AFF_SQFT_PER] [float] NULL,
	[WALL_AFF_SQFT_DC] [float] NULL,
	[WALL_AFF_SQFT_PER] [float] NULL,
	[LOWER_WALL_AFF_SQFT_DC] [float] NULL,
	[LOWER_WALL_AFF_SQFT_PER] [float] NULL,
	[TOT_AFF_SQFT_DC] [float] NULL,
	[TOT_AFF_SQFT_PER] [float] NULL,
	[FLOOR_WET_ONLY] [bit] NULL,
	[SIG_ABSORB] [bit] NULL,
	[REC_CLASS] [int] NULL,
	[CLASS_FACTOR] [float] NULL,
	[BC_INDEX] [float] NULL,
	[BC_FACTOR] [float] NULL,
	[BOD_INDEX] [float] NULL,
	[BOD_FACTOR] [float] NULL,
	[HVAC_INDEX] [float] NULL,
	[HVAC_FACTOR] [float] NULL,
	[TBE_INDEX] [float] NULL,
	[TBE_FACTOR] [float] NULL,
	[WC_INDEX] [float] NULL,
	[WEATHER_FACTOR] [float] NULL,
	[DTL_DEHHU_CALC] [bit] NULL,
	[NEED_MM_CREATION] [bit] NULL,
	[AM_NOTE_TX] [nvarchar](max) NULL
)
GO
CREATE TABLE [dbo].[DRY_CHAMBER](
	[CHAMBER_ID_NB] [bigint] IDENTITY(1,1) NOT NULL PRIMARY KEY,
	[GUID_TX] [nvarchar](50) NULL,
	[PARENT_ID_TX] [nvarchar](50) NULL,
	[COLOR] [nvarchar](50) NULL,
	[ACTIVE] [bit] NULL,
	[LOSS_ID_NB] [bigint] NULL,
	[CHAMBER_NM] [nvarchar](100) NULL,
	[CHAMBER_DESC] [nvarchar](500) NULL,
	[DRYOUT_CONFIRM_IN] [bit] NULL,
	[DRYOUT_TS] [datetime] NULL,
	[BC_INDEX] [float] NULL,
	[BC_FACTOR] [float] NULL,
	[BOD_INDEX] [float] NULL,
	[BOD_FACTOR] [float] NULL,
	[HVAC_INDEX] [float] NULL,
	[HVAC_FACTOR] [float] NULL,
	[TBE_INDEX] [float] NULL,
	[TBE_FACTOR] [float] NULL,
	[WC_INDEX] [float] NULL,
	[WEATHER_FACTOR] [float] NULL,
	[CLASS_FACTOR] [float] NULL,
	[DTL_DEHHU_CALC] [bit] NULL
)
GO
CREATE TABLE [dbo].[DRY_CHAMBER_AREA](
	[CHAMBER_ID_NB] [bigint] NOT NULL,
	[AREA_ID_NB] [bigint] NOT NULL
)
GO
CREATE TABLE [dbo].[MOISTUREREADING](
	[UniqueId] [nvarchar](50) NULL,
	[ParentId] [nvarchar](50) NULL,
	[Reading] [float] NULL,
	[EMC] [float] NULL,
	[TimeStamp] [datetime] NULL,
	[TRIPID] [bigint] NULL,
	[ACTIVE] [bit] NULL,
	[STANDARD_EMC] [float] NULL,
	[Height] [float] NULL,
	[Height_Tx] [nvarchar](20) NULL,
	[Temperature] [float] NULL,
	[VapourPressure] [float] NULL,
	[METERID] [nvarchar](50) NULL
)
GO
CREATE TABLE [dbo].[USERS](
	[USER_ID] [bigint] NOT NULL PRIMARY KEY,
	[PRI_ACCT_CD] [nvarchar](50) NULL,
	[FRANID] [nvarchar](50) NULL,
	[USER_NAME] [nvarchar](100) NULL,
	[USER_PWD] [nvarchar](200) NULL,
	[FIRST_NAME] [nvarchar](100) NULL,
	[LAST_NAME] [nvarchar](100) NULL,
	[EMAIL_ID] [nvarchar](200) NULL,
	[PHONE_N] [nvarchar](50) NULL,
	[FRAN_LIST] [nvarchar](max) NULL,
	[USER_ACTIVE_IN] [bit] NULL,
	[ACCESS_TOKEN] [nvarchar](max) NULL,
	[ISLOCKED] [bit] NULL
)
GO
CREATE TABLE [dbo].[DRY_MOISTURE_CONTENT](
	[CONTENT_ID_NB] [bigint] IDENTITY(1,1) NOT NULL PRIMARY KEY,
	[MAT_NM] [nvarchar](100) NULL,
	[EMC_VAL_DC] [float] NULL,
	[MAT_UNIT] [nvarchar](20) NULL,
	[PRI_ACCT_CD] [nvarchar](50) NULL,
	[FRANID] [nvarchar](50) NULL,
	[ACTIVE] [bit] NULL
)
GO
-- A trip is one visit to the loss: TRIP_DAY is the day of drying, TRIP_NB the visit on that day.
CREATE TABLE [dbo].[DRY_TRIP](
	[TRIP_ID_NB] [bigint] IDENTITY(1,1) NOT NULL PRIMARY KEY,
	[LOSS_GUID_TX] [nvarchar](50) NOT NULL,
	[TRIP_DAY] [int] NOT NULL,
	[TRIP_NB] [int] NOT NULL,
	[MIN_DT] [datetime] NULL,
	[ACTIVE] [bit] NULL
)
GO
-- Psychrometric logs of a loss: LOG_TYPE C chamber, D dehumidifier, A, I, S inside; O outside and U unaffected,
-- whose readings are kept in DRY_OUTSIDE_LOG_DETAIL.
CREATE TABLE [dbo].[DRY_LOG](
	[LOG_ID_NB] [bigint] IDENTITY(1,1) NOT NULL PRIMARY KEY,
	[GUID_TX] [nvarchar](50) NOT NULL,
	[LOSS_GUID_TX] [nvarchar](50) NULL,
	[CHAMBER_GUID_TX] [nvarchar](50) NULL,
	[LOG_TYPE] [nvarchar](5) NULL,
	[ACTIVE] [bit] NULL,
	[LOG_NM] [nvarchar](100) NULL,
	[IS_REMOVED] [bit] NULL
)
GO
CREATE TABLE [dbo].[DRY_LOG_DETAIL](
	[LOG_DETAIL_ID_NB] [bigint] IDENTITY(1,1) NOT NULL PRIMARY KEY,
	[GUID_TX] [nvarchar](50) NOT NULL,
	[PARENT_ID_TX] [nvarchar](50) NULL,
	[TEMP_DC] [float] NULL,
	[RH_DC] [float] NULL,
	[GPP_DC] [float] NULL,
	[TIMESTAMP] [datetime] NULL,
	[TRIPID] [bigint] NULL,
	[ACTIVE] [bit] NULL,
	[GD_DC] [float] NULL,
	[DEHU_ID_NB] [bigint] NULL,
	[DEHU_READING] [float] NULL
)
GO
CREATE TABLE [dbo].[DRY_OUTSIDE_LOG_DETAIL](
	[LOG_DETAIL_ID_NB] [bigint] IDENTITY(1,1) NOT NULL PRIMARY KEY,
	[GUID_TX] [nvarchar](50) NOT NULL,
	[PARENT_ID_TX] [nvarchar](50) NULL,
	[TEMP_DC] [float] NULL,
	[RH_DC] [float] NULL,
	[GPP_DC] [float] NULL,
	[TIMESTAMP] [datetime] NULL,
	[TRIPID] [bigint] NULL,
	[ACTIVE] [bit] NULL,
	[GD_DC] [float] NULL,
	[DEHU_ID_NB] [bigint] NULL,
	[DEHU_READING] [float] NULL
)
GO
-- The rules and their messages (007 MitigationExceptionUtil): a rule with a FRANID applies to that franchise only.
CREATE TABLE [dbo].[MX_RULE](
	[RULE_ID_NB] [bigint] IDENTITY(1,1) NOT NULL PRIMARY KEY,
	[VALID_TYPE] [nvarchar](20) NOT NULL,
	[ErrorMessage] [nvarchar](1000) NULL,
	[FRANID] [nvarchar](50) NULL,
	[ACTIVE] [bit] NULL
)
GO
INSERT INTO [dbo].[MX_RULE] ([VALID_TYPE], [ErrorMessage], [ACTIVE]) VALUES ('CLS3', 'Class 3 area: no moisture point is 24 inches or more above the floor. Add a point higher on the wall.', 1)
GO
INSERT INTO [dbo].[MX_RULE] ([VALID_TYPE], [ErrorMessage], [ACTIVE]) VALUES ('PSYRH', 'The relative humidity must lie between 0 and 100 percent.', 1)
GO
INSERT INTO [dbo].[MX_RULE] ([VALID_TYPE], [ErrorMessage], [ACTIVE]) VALUES ('PSYDEHU', 'The dehumidifier outlet GPP is not lower than the chamber GPP of the same trip. Check the dehumidifier.', 1)
GO
INSERT INTO [dbo].[MX_RULE] ([VALID_TYPE], [ErrorMessage], [ACTIVE]) VALUES ('MMNOPOINTS', 'The moisture map of this loss has no moisture points.', 1)
GO
INSERT INTO [dbo].[MX_RULE] ([VALID_TYPE], [ErrorMessage], [ACTIVE]) VALUES ('PSYNOLOG', 'No psychrometric log has been started for this loss.', 1)
GO
-- The moisture points of each loss and area: points on the walls, floor and ceiling of a room (moisture areas whose
-- parent is the room) and on its partition walls.
CREATE VIEW [dbo].[VW_TB_MM_POINTS] AS
SELECT DL.PARENT_ID_TX AS LossId, DA.GUID_TX AS AreaId, DA.AREA_ID_NB, DA.CLS_ID_NB, MMP.UniqueId AS PointId, MMP.Active AS ACTIVE,
       MMP.Height, MMP.ContentId, MMP.ContentName
FROM DRY_LEVEL DL
INNER JOIN DRY_AREA DA ON DA.PARENT_ID_TX = DL.GUID_TX AND IsNull(DA.ACTIVE, 1) = 1
INNER JOIN FloorObject FO ON FO.[Type] = 'MoistureArea' AND IsNull(FO.Active, 1) = 1
       AND (FO.ParentId = DA.GUID_TX OR FO.ParentId IN (SELECT PW.UniqueId FROM FloorObject PW WHERE PW.[Type] = 'PartitionWall' AND PW.ParentId = DA.GUID_TX AND IsNull(PW.Active, 1) = 1))
INNER JOIN MoistureMappingPoints MMP ON MMP.ParentId = FO.UniqueId
WHERE IsNull(DL.ACTIVE, 1) = 1
GO
-- The psychrometric readings of each log: chamber logs in DRY_LOG_DETAIL, outside and unaffected logs in DRY_OUTSIDE_LOG_DETAIL.
CREATE VIEW [dbo].[VW_TB_PSY_READINGS] AS
SELECT L.LOSS_GUID_TX AS LossId, L.CHAMBER_GUID_TX AS ChamberId, L.GUID_TX AS LogId, L.LOG_TYPE, D.GUID_TX AS RecordId, D.RH_DC, D.GPP_DC, D.TRIPID
FROM DRY_LOG L
INNER JOIN (SELECT GUID_TX, PARENT_ID_TX, RH_DC, GPP_DC, TRIPID, ACTIVE FROM DRY_LOG_DETAIL
            UNION ALL SELECT GUID_TX, PARENT_ID_TX, RH_DC, GPP_DC, TRIPID, ACTIVE FROM DRY_OUTSIDE_LOG_DETAIL) D ON D.PARENT_ID_TX = L.GUID_TX AND IsNull(D.ACTIVE, 1) = 1
WHERE IsNull(L.ACTIVE, 1) = 1
GO
-- The latest @P_Count trips of a loss.
CREATE FUNCTION [dbo].[FN_TB_Get_Trip](@P_Guid_Tx nvarchar(50), @P_Count int)
RETURNS TABLE
AS
RETURN (SELECT T.TRIP_ID_NB AS TripId, T.TRIP_DAY AS TripDay, T.TRIP_NB AS Trip, T.MIN_DT AS MinDate
        FROM DRY_TRIP T
        WHERE T.LOSS_GUID_TX = @P_Guid_Tx AND IsNull(T.ACTIVE, 1) = 1
          AND (SELECT COUNT(*) FROM DRY_TRIP N WHERE N.LOSS_GUID_TX = T.LOSS_GUID_TX AND IsNull(N.ACTIVE, 1) = 1
               AND (N.TRIP_DAY > T.TRIP_DAY OR (N.TRIP_DAY = T.TRIP_DAY AND N.TRIP_NB > T.TRIP_NB))) < @P_Count)
GO
-- Readings that are not lower than the reading before them at the same point (@P_BlnLast: only each point's latest reading).
CREATE PROCEDURE [dbo].[UP_TB_MR_Decline] @P_Guid_Tx nvarchar(50) = '', @P_BlnLast bit = 0
AS
SELECT MR.UniqueId AS RecordId, P.PointId, P.AreaId, MR.Reading, MR.[TimeStamp]
FROM VW_TB_MM_POINTS P
INNER JOIN MoistureReading MR ON MR.ParentId = P.PointId AND IsNull(MR.Active, 1) = 1
WHERE P.LossId = @P_Guid_Tx AND IsNull(P.ACTIVE, 1) = 1
  AND MR.Reading >= (SELECT TOP 1 PR.Reading FROM MoistureReading PR WHERE PR.ParentId = MR.ParentId AND IsNull(PR.Active, 1) = 1 AND PR.[TimeStamp] < MR.[TimeStamp] ORDER BY PR.[TimeStamp] DESC)
  AND (@P_BlnLast = 0 OR NOT EXISTS (SELECT 1 FROM MoistureReading NR WHERE NR.ParentId = MR.ParentId AND IsNull(NR.Active, 1) = 1 AND NR.[TimeStamp] > MR.[TimeStamp]))
GO
CREATE PROCEDURE [dbo].[UP_TB_MR_Decline_LatestRecord] @P_Guid_Tx nvarchar(50) = ''
AS
EXEC [dbo].[UP_TB_MR_Decline] @P_Guid_Tx, 1
GO
-- Active points with no reading (@P_FinalTrip: no reading in the loss's latest trip).
CREATE PROCEDURE [dbo].[Up_TB_Get_Missing_MM_Points] @P_Loss_Guid_Tx nvarchar(50) = '', @P_FinalTrip bit = 0
AS
SELECT P.PointId, P.AreaId
FROM VW_TB_MM_POINTS P
WHERE P.LossId = @P_Loss_Guid_Tx AND IsNull(P.ACTIVE, 1) = 1
  AND NOT EXISTS (SELECT 1 FROM MoistureReading MR WHERE MR.ParentId = P.PointId AND IsNull(MR.Active, 1) = 1
                  AND (@P_FinalTrip = 0 OR MR.TRIPID = (SELECT TOP 1 T.TRIP_ID_NB FROM DRY_TRIP T WHERE T.LOSS_GUID_TX = P.LossId AND IsNull(T.ACTIVE, 1) = 1 ORDER BY T.TRIP_DAY DESC, T.TRIP_NB DESC)))
GO
-- Areas (@P_GroupWise R) or points (P) with an active point that has no reading in the trip: the latest trip
-- (@P_FinalTrip), else trip @P_Trip of day @P_TripDay; of a loss, a drying chamber or an area.
CREATE PROCEDURE [dbo].[Up_TB_Get_Missing_MM_Areas] @P_Guid_Tx nvarchar(50) = '', @P_ChamberId nvarchar(50) = '', @P_AreaId nvarchar(50) = '',
	@P_InsuranceId bigint = 0, @P_Trip bigint = 0, @P_TripDay bigint = 0, @P_FinalTrip bit = 0, @P_GroupWise nvarchar(1) = 'R'
AS
SELECT DISTINCT P.LossId, P.AreaId, CASE WHEN @P_GroupWise = 'P' THEN P.PointId ELSE NULL END AS PointId
FROM VW_TB_MM_POINTS P
WHERE IsNull(P.ACTIVE, 1) = 1
  AND (@P_Guid_Tx = '' OR P.LossId = @P_Guid_Tx)
  AND (@P_AreaId = '' OR P.AreaId = @P_AreaId)
  AND (@P_ChamberId = '' OR P.AREA_ID_NB IN (SELECT DCA.AREA_ID_NB FROM Dry_Chamber DC INNER JOIN Dry_Chamber_Area DCA ON DCA.CHAMBER_ID_NB = DC.CHAMBER_ID_NB WHERE DC.GUID_TX = @P_ChamberId))
  AND NOT EXISTS (SELECT 1 FROM MoistureReading MR WHERE MR.ParentId = P.PointId AND IsNull(MR.Active, 1) = 1
                  AND MR.TRIPID = (SELECT TOP 1 T.TRIP_ID_NB FROM DRY_TRIP T WHERE T.LOSS_GUID_TX = P.LossId AND IsNull(T.ACTIVE, 1) = 1
                                   AND (@P_FinalTrip = 1 OR (T.TRIP_NB = @P_Trip AND T.TRIP_DAY = @P_TripDay)) ORDER BY T.TRIP_DAY DESC, T.TRIP_NB DESC))
GO
-- Areas of a loss where no moisture reading was taken.
CREATE PROCEDURE [dbo].[UP_TB_NO_MM_Records] @P_Guid_Tx nvarchar(50) = ''
AS
SELECT DA.GUID_TX AS AreaId, DA.AREA_NM AS AreaName
FROM DRY_LEVEL DL
INNER JOIN DRY_AREA DA ON DA.PARENT_ID_TX = DL.GUID_TX AND IsNull(DA.ACTIVE, 1) = 1
WHERE DL.PARENT_ID_TX = @P_Guid_Tx AND IsNull(DL.ACTIVE, 1) = 1
  AND NOT EXISTS (SELECT 1 FROM VW_TB_MM_POINTS P INNER JOIN MoistureReading MR ON MR.ParentId = P.PointId AND IsNull(MR.Active, 1) = 1 WHERE P.AreaId = DA.GUID_TX)
GO
-- Each point of a loss (or of a chamber or area) with its latest reading; its goal is met when that reading has
-- reached the EMC.
CREATE PROCEDURE [dbo].[UP_GetMMCompletion] @plossId nvarchar(50) = '', @pchamberId nvarchar(50) = '', @pAreaId nvarchar(50) = ''
AS
SELECT P.PointId AS UniqueId, P.AreaId, P.ACTIVE, LR.Reading, LR.EMC, CASE WHEN LR.Reading <= LR.EMC THEN 1 ELSE 0 END AS ISMOISTUREGOALMET
FROM VW_TB_MM_POINTS P
LEFT JOIN MoistureReading LR ON LR.UniqueId = (SELECT TOP 1 MR.UniqueId FROM MoistureReading MR WHERE MR.ParentId = P.PointId AND IsNull(MR.Active, 1) = 1 ORDER BY MR.[TimeStamp] DESC)
WHERE P.LossId = @plossId
  AND (@pAreaId = '' OR P.AreaId = @pAreaId)
  AND (@pchamberId = '' OR P.AREA_ID_NB IN (SELECT DCA.AREA_ID_NB FROM Dry_Chamber DC INNER JOIN Dry_Chamber_Area DCA ON DCA.CHAMBER_ID_NB = DC.CHAMBER_ID_NB WHERE DC.GUID_TX = @pchamberId))
GO
-- Active points whose latest reading is still above the EMC: the materials still drying.
CREATE PROCEDURE [dbo].[Up_TB_Get_MATERIALS_DRYING] @P_Guid_Tx nvarchar(50) = ''
AS
SELECT P.AreaId, P.PointId, P.ContentId, P.ContentName, LR.Reading, LR.EMC
FROM VW_TB_MM_POINTS P
INNER JOIN MoistureReading LR ON LR.UniqueId = (SELECT TOP 1 MR.UniqueId FROM MoistureReading MR WHERE MR.ParentId = P.PointId AND IsNull(MR.Active, 1) = 1 ORDER BY MR.[TimeStamp] DESC)
WHERE P.LossId = @P_Guid_Tx AND IsNull(P.ACTIVE, 1) = 1 AND LR.Reading > LR.EMC
GO
-- Per material (content) of a loss: its read points, those still drying and their percentage, for the materials still drying.
CREATE PROCEDURE [dbo].[Up_TB_Get_MAT_DRYING_ON_CONTYPEPER] @P_Guid_Tx nvarchar(50) = ''
AS
SELECT P.ContentId, P.ContentName, COUNT(*) AS Points, SUM(CASE WHEN LR.Reading > LR.EMC THEN 1 ELSE 0 END) AS DryingPoints,
       100.0 * SUM(CASE WHEN LR.Reading > LR.EMC THEN 1 ELSE 0 END) / COUNT(*) AS DryingPercent
FROM VW_TB_MM_POINTS P
INNER JOIN MoistureReading LR ON LR.UniqueId = (SELECT TOP 1 MR.UniqueId FROM MoistureReading MR WHERE MR.ParentId = P.PointId AND IsNull(MR.Active, 1) = 1 ORDER BY MR.[TimeStamp] DESC)
WHERE P.LossId = @P_Guid_Tx AND IsNull(P.ACTIVE, 1) = 1
GROUP BY P.ContentId, P.ContentName
HAVING SUM(CASE WHEN LR.Reading > LR.EMC THEN 1 ELSE 0 END) > 0
GO
-- The module checks of a loss that fail: no moisture points, no psychrometric log.
CREATE PROCEDURE [dbo].[UP_CHECK_MODULE_VALIDATE] @P_LossGuid_Tx nvarchar(50) = ''
AS
SELECT R.VALID_TYPE, R.ErrorMessage
FROM MX_RULE R
WHERE IsNull(R.ACTIVE, 1) = 1
  AND ((R.VALID_TYPE = 'MMNOPOINTS' AND NOT EXISTS (SELECT 1 FROM VW_TB_MM_POINTS P WHERE P.LossId = @P_LossGuid_Tx AND IsNull(P.ACTIVE, 1) = 1))
    OR (R.VALID_TYPE = 'PSYNOLOG' AND NOT EXISTS (SELECT 1 FROM DRY_LOG L WHERE L.LOSS_GUID_TX = @P_LossGuid_Tx AND IsNull(L.ACTIVE, 1) = 1)))
GO
-- Class 3 areas of a loss whose moisture points all sit lower than 24 inches.
CREATE PROCEDURE [dbo].[UP_TB_GetMMClass3Status] @p_LossId nvarchar(50) = ''
AS
SELECT P.AreaId, MAX(IsNull(P.Height, 0)) AS MaxHeight
FROM VW_TB_MM_POINTS P
WHERE P.LossId = @p_LossId AND P.CLS_ID_NB = 3 AND IsNull(P.ACTIVE, 1) = 1
GROUP BY P.AreaId
HAVING MAX(IsNull(P.Height, 0)) < 24
GO
-- Psychrometric logs of a loss, chamber or log with no reading in the trip: the latest trip (@P_FinalTrip), else
-- trip @P_Trip of day @P_TripDay.
CREATE PROCEDURE [dbo].[UP_TB_Missing_PSychrometric] @P_Guid_Tx nvarchar(50) = '', @P_ChamberId nvarchar(50) = '', @P_DryLogGuid_Tx nvarchar(50) = '',
	@P_Trip bigint = 0, @P_TripDay bigint = 0, @P_FinalTrip bit = 0
AS
SELECT L.GUID_TX AS LogId, L.CHAMBER_GUID_TX AS ChamberId, L.LOG_TYPE AS LogType
FROM DRY_LOG L
WHERE IsNull(L.ACTIVE, 1) = 1
  AND (@P_Guid_Tx = '' OR L.LOSS_GUID_TX = @P_Guid_Tx)
  AND (@P_ChamberId = '' OR L.CHAMBER_GUID_TX = @P_ChamberId)
  AND (@P_DryLogGuid_Tx = '' OR L.GUID_TX = @P_DryLogGuid_Tx)
  AND NOT EXISTS (SELECT 1 FROM VW_TB_PSY_READINGS R WHERE R.LogId = L.GUID_TX
                  AND R.TRIPID = (SELECT TOP 1 T.TRIP_ID_NB FROM DRY_TRIP T WHERE T.LOSS_GUID_TX = L.LOSS_GUID_TX AND IsNull(T.ACTIVE, 1) = 1
                                  AND (@P_FinalTrip = 1 OR (T.TRIP_NB = @P_Trip AND T.TRIP_DAY = @P_TripDay)) ORDER BY T.TRIP_DAY DESC, T.TRIP_NB DESC))
GO
-- Psychrometric readings of a loss that break a rule (filtered by reading, log type and chamber), with the rule's message:
-- PSYRH relative humidity outside 0-100; PSYDEHU dehumidifier GPP not below the chamber's GPP of the same trip.
CREATE PROCEDURE [dbo].[Up_TB_Check_PSychrometric_Read] @P_Loss_Guid_Tx nvarchar(50) = '', @P_Guid_Tx nvarchar(50) = '', @P_Log_Type nvarchar(5) = '', @P_ChamberGuid_Tx nvarchar(50) = ''
AS
SELECT X.RecordId, X.LogId, X.ChamberId, R.VALID_TYPE AS Valid_Type, R.ErrorMessage
FROM (SELECT D.RecordId, D.LogId, D.ChamberId, D.LOG_TYPE, 'PSYRH' AS VALID_TYPE FROM VW_TB_PSY_READINGS D
      WHERE D.LossId = @P_Loss_Guid_Tx AND (D.RH_DC < 0 OR D.RH_DC > 100)
      UNION ALL
      SELECT D.RecordId, D.LogId, D.ChamberId, D.LOG_TYPE, 'PSYDEHU' FROM VW_TB_PSY_READINGS D
      WHERE D.LossId = @P_Loss_Guid_Tx AND D.LOG_TYPE = 'D'
        AND EXISTS (SELECT 1 FROM VW_TB_PSY_READINGS C WHERE C.ChamberId = D.ChamberId AND C.LOG_TYPE = 'C' AND C.TRIPID = D.TRIPID AND D.GPP_DC >= C.GPP_DC)) X
INNER JOIN MX_RULE R ON R.VALID_TYPE = X.VALID_TYPE AND IsNull(R.ACTIVE, 1) = 1
WHERE (@P_Guid_Tx = '' OR X.RecordId = @P_Guid_Tx)
  AND (@P_Log_Type = '' OR X.LOG_TYPE = @P_Log_Type)
  AND (@P_ChamberGuid_Tx = '' OR X.ChamberId = @P_ChamberGuid_Tx)
GO
-- The rules that apply to a loss and user: rules for every franchise and those of the loss's or the user's franchise.
CREATE PROCEDURE [dbo].[UP_MX_GET_RULE_LIST] @p_Loss_Guid_Tx nvarchar(50) = '', @P_UserId bigint = 0
AS
SELECT R.VALID_TYPE, R.ErrorMessage
FROM MX_RULE R
WHERE IsNull(R.ACTIVE, 1) = 1
  AND (R.FRANID IS NULL
    OR R.FRANID IN (SELECT L.FRANID FROM LOSS L WHERE L.GUID_TX = @p_Loss_Guid_Tx)
    OR R.FRANID IN (SELECT U.FRANID FROM USERS U WHERE U.USER_ID = @P_UserId))
GO
-- Timecard (011 TORRERIO.Timecard.Data): work-order types, work orders, rolodex, crews, timesheets, the signed-in
-- users, the queue of requests for the master service, and the error log.
CREATE TABLE [dbo].[WorkOrderTypes](
	[ClientId] [nvarchar](100) NOT NULL PRIMARY KEY,
	[WorkOrderTypeId] [bigint] NULL,
	[FranId] [nvarchar](50) NULL,
	[PrimaryAccount] [nvarchar](50) NULL,
	[ParentId] [nvarchar](100) NULL,
	[WorkOrderTypeName] [nvarchar](200) NULL,
	[WorkOrderTypeNote] [nvarchar](max) NULL,
	[Type] [nvarchar](10) NULL,
	[Active] [bit] NULL
)
GO
CREATE TABLE [dbo].[WorkOrder](
	[ClientId] [nvarchar](100) NOT NULL PRIMARY KEY,
	[WorkOrderId] [bigint] NULL,
	[FranId] [nvarchar](50) NULL,
	[PrimaryAccount] [nvarchar](50) NULL,
	[LossName] [nvarchar](200) NULL,
	[JobName] [nvarchar](200) NULL,
	[WorkOrderName] [nvarchar](200) NULL,
	[TradeCategoryName] [nvarchar](200) NULL,
	[ContactName] [nvarchar](200) NULL,
	[Address] [nvarchar](500) NULL,
	[City] [nvarchar](100) NULL,
	[State] [nvarchar](50) NULL,
	[ZipCode] [nvarchar](20) NULL,
	[Phone] [nvarchar](50) NULL,
	[UserId] [nvarchar](100) NULL,
	[WorkOrderInDevice] [bit] NULL,
	[NonJobType] [bit] NULL,
	[Active] [bit] NULL,
	[WorkOrdeNote] [nvarchar](max) NULL
)
GO
CREATE TABLE [dbo].[ROLODEX](
	[ClientId] [nvarchar](100) NOT NULL PRIMARY KEY,
	[MemberId] [bigint] NULL,
	[MemberType] [nvarchar](20) NULL,
	[MemberName] [nvarchar](200) NULL,
	[ParentId] [nvarchar](100) NULL,
	[FranId] [nvarchar](50) NULL,
	[PrimaryAccount] [nvarchar](50) NULL
)
GO
CREATE TABLE [dbo].[CREWMEMBERS](
	[ClientId] [nvarchar](100) NOT NULL PRIMARY KEY,
	[WorkOrderClientId] [nvarchar](100) NULL,
	[WorkOrderId] [bigint] NULL,
	[MemberId] [bigint] NULL,
	[MemberType] [nvarchar](20) NULL,
	[MemberName] [nvarchar](200) NULL,
	[Status] [nvarchar](1) NULL,
	[TimeStamp] [datetime] NULL
)
GO
CREATE TABLE [dbo].[TimeSheet](
	[ClientId] [nvarchar](100) NOT NULL PRIMARY KEY,
	[UpdatedBy] [nvarchar](100) NULL,
	[Type] [nvarchar](1) NULL,
	[ParentId] [nvarchar](100) NULL,
	[TimeStamp] [datetime] NULL
)
GO
CREATE TABLE [dbo].[UserInfo](
	[CLIENTID] [nvarchar](100) NOT NULL PRIMARY KEY,
	[USER_ID] [bigint] NULL,
	[USER_NAME] [nvarchar](100) NULL,
	[USER_PWD] [nvarchar](200) NULL,
	[FRANID] [nvarchar](50) NULL,
	[PRI_ACCT_CD] [nvarchar](50) NULL,
	[FIRST_NAME] [nvarchar](100) NULL,
	[LAST_NAME] [nvarchar](100) NULL,
	[SUPERVISOR] [bit] NULL
)
GO
CREATE TABLE [dbo].[ServiceData](
	[ClientId] [nvarchar](100) NOT NULL PRIMARY KEY,
	[Header] [nvarchar](max) NULL,
	[Body] [nvarchar](max) NULL,
	[Footer] [nvarchar](max) NULL,
	[IsProcessed] [bit] NULL,
	[TimeStamp] [datetime] NULL
)
GO
CREATE TABLE [dbo].[ErrorLog](
	[ClientId] [nvarchar](100) NOT NULL PRIMARY KEY,
	[ErrorMessage] [nvarchar](max) NULL,
	[ErrorDetails] [nvarchar](max) NULL,
	[TimeStamp] [datetime] NULL
)
GO
CREATE TABLE [dbo].[LogStatus](
	[ClientId] [nvarchar](100) NOT NULL PRIMARY KEY,
	[Status] [nvarchar](50) NULL,
	[TimeStamp] [datetime] NULL
)
GO
CREATE TABLE [dbo].[ServerDate](
	[ClientId] [nvarchar](100) NOT NULL PRIMARY KEY,
	[TimeStamp] [datetime] NULL
)
GO
GO
GO
GO
GO
GO
GO
-- Losses (017 loss explorer): the steps of the mitigation workflow.
CREATE TABLE [dbo].[WORKFLOW_STEP](
	[PRIORITY] [int] NOT NULL,
	[ACTION_LABEL] [nvarchar](100) NULL,
	[SOURCEDESC] [nvarchar](200) NULL,
	[DESTDESC] [nvarchar](200) NULL,
	[TARGET_STATE_ID] [nvarchar](50) NULL
)
GO
-- Losses (017 loss explorer): the contacts of a loss with their addresses and phones, and comments (the mold note).
CREATE TABLE [dbo].[CONTACT](
	[GUID_TX] [nvarchar](50) NOT NULL PRIMARY KEY,
	[PARENT_ID_TX] [nvarchar](50) NULL,
	[CONTACT_TYPE] [nvarchar](100) NULL,
	[CONTACT_NM] [nvarchar](500) NULL,
	[CONTACT_EMAIL_TX] [nvarchar](500) NULL,
	[CONTACT_REF_TYPE] [nvarchar](50) NULL,
	[CONTACT_PRI_IN] [bit] NULL,
	[ISDATAENCRYPTED] [bit] NULL
)
GO
CREATE TABLE [dbo].[ADDRESS](
	[GUID_TX] [nvarchar](50) NOT NULL PRIMARY KEY,
	[PARENT_ID_TX] [nvarchar](50) NULL,
	[ADDRESS_TYPE] [nvarchar](100) NULL,
	[ADDRESS_TX] [nvarchar](500) NULL,
	[ADDRESS_CITY_NM] [nvarchar](200) NULL,
	[ADDRESS_STATE_NM] [nvarchar](200) NULL,
	[ADDRESS_ZIP_CD] [nvarchar](100) NULL,
	[ADDRESS_COUNTRY_NM] [nvarchar](100) NULL,
	[ADDRESS_PRI_IN] [bit] NULL,
	[ISDATAENCRYPTED] [bit] NULL
)
GO
CREATE TABLE [dbo].[PHONE](
	[GUID_TX] [nvarchar](50) NOT NULL PRIMARY KEY,
	[PARENT_ID_TX] [nvarchar](50) NULL,
	[PHONE_TYPE] [nvarchar](100) NULL,
	[PHONE_NB] [nvarchar](100) NULL,
	[PHONE_EXT] [nvarchar](50) NULL,
	[PHONE_PRI_IN] [bit] NULL,
	[ISDATAENCRYPTED] [bit] NULL
)
GO
CREATE TABLE [dbo].[COMMENTS](
	[GUID_TX] [nvarchar](50) NOT NULL PRIMARY KEY,
	[PARENT_ID_TX] [nvarchar](50) NULL,
	[PARENT_TYPE] [nvarchar](50) NULL,
	[PROJECT_ID_TX] [nvarchar](50) NULL,
	[COMMENT_TX] [nvarchar](max) NULL,
	[TIMESTAMP_DT] [datetime] NULL,
	[CATEGORY_CD] [nvarchar](50) NULL,
	[CATEGORY_NM] [nvarchar](200) NULL,
	[VISIBILITY_CD] [nvarchar](50) NULL,
	[SENDTOXACT] [bit] NULL,
	[CREATED_BY] [nvarchar](200) NULL,
	[UPLOADED] [bit] NULL
)
GO
-- Drying chambers and psychrometric logs (021 ChamberUtil): the dehumidifiers placed on dehumidifier logs (a log
-- keeps each one it had; the latest is the current one), the franchise's dehumidifier models (LGR), and the factors
-- of the dehumidifier calculation (DEHU_FACTOR CLASS by the chamber's highest class, WEATHER by weather and tightness).
CREATE TABLE [dbo].[DRY_DEHU](
	[DEHU_ID_NB] [bigint] IDENTITY(1,1) NOT NULL PRIMARY KEY,
	[GUID_TX] [nvarchar](50) NOT NULL,
	[LOG_GUID_TX] [nvarchar](50) NULL,
	[LGR_ID_NB] [bigint] NULL,
	[LGR_NM] [nvarchar](100) NULL,
	[DEHU_LABEL] [nvarchar](100) NULL,
	[BARCODE] [nvarchar](100) NULL,
	[START_READING] [float] NULL,
	[END_READING] [float] NULL,
	[ACTIVE] [bit] NULL
)
GO
CREATE TABLE [dbo].[LGR_HUMIDITY](
	[LGR_ID_NB] [bigint] NOT NULL PRIMARY KEY,
	[LGR_NM] [nvarchar](100) NULL,
	[AHAM_NB] [bigint] NULL,
	[TEMP1] [real] NULL,
	[TEMP2] [real] NULL,
	[FRANID] [nvarchar](50) NULL,
	[PRI_ACCT_CD] [nvarchar](50) NULL,
	[ACTIVE] [bit] NULL
)
GO
CREATE TABLE [dbo].[DEHU_CALC_FACTOR_DETAILS](
	[DEHU_FACTOR] [nvarchar](20) NOT NULL,
	[FACTOR_ITEM_ID] [int] NOT NULL,
	[FACTOR_ITEM_NM] [nvarchar](100) NULL,
	[FACTOR_ITEM_VALUE] [float] NULL,
	[ACTIVE] [bit] NULL
)
GO
-- The reference rows of the dehumidifier calculation's factors (no download names this table): build-out density,
-- building construction, HVAC running (0 yes), building tightness (TBE) and weather (WC) that the drying environment
-- lists; WEATHER by weather and tightness (id WC + 3 * TBE); CLASS by the highest class of a chamber's rooms.
INSERT INTO [dbo].[DEHU_CALC_FACTOR_DETAILS] ([DEHU_FACTOR], [FACTOR_ITEM_ID], [FACTOR_ITEM_NM], [FACTOR_ITEM_VALUE], [ACTIVE]) VALUES
('BOD', 0, 'Very light', 0.8, 1),
('BOD', 1, 'Light', 0.9, 1),
('BOD', 2, 'Average', 1.0, 1),
('BOD', 3, 'Dense', 1.1, 1),
('BOD', 4, 'Very dense', 1.2, 1),
('BC', 0, 'Wood frame', 1.0, 1),
('BC', 1, 'Masonry', 1.1, 1),
('BC', 2, 'Concrete and steel', 1.2, 1),
('HVAC', 0, 'Yes', 1.0, 1),
('HVAC', 1, 'No', 1.1, 1),
('TBE', 0, 'Tight', 1.0, 1),
('TBE', 1, 'Average', 1.1, 1),
('TBE', 2, 'Loose', 1.2, 1),
('WC', 0, 'Dry', 1.0, 1),
('WC', 1, 'Moderate', 1.1, 1),
('WC', 2, 'Humid', 1.2, 1),
('WEATHER', 0, NULL, 1.0, 1),
('WEATHER', 1, NULL, 1.1, 1),
('WEATHER', 2, NULL, 1.2, 1),
('WEATHER', 3, NULL, 1.0, 1),
('WEATHER', 4, NULL, 1.2, 1),
('WEATHER', 5, NULL, 1.4, 1),
('WEATHER', 6, NULL, 1.0, 1),
('WEATHER', 7, NULL, 1.3, 1),
('WEATHER', 8, NULL, 1.6, 1),
('CLASS', 1, 'Class 1', 0.8, 1),
('CLASS', 2, 'Class 2', 1.0, 1),
('CLASS', 3, 'Class 3', 1.2, 1),
('CLASS', 4, 'Class 4', 1.1, 1)
GO
-- The dates of a loss (021 PadDate), one row per date code, with their upload (TP_STATUS P pending, S sent).
CREATE TABLE [dbo].[PAD_DATE](
	[LOSS_GUID_TX] [nvarchar](50) NOT NULL,
	[DT_CD] [nvarchar](5) NOT NULL,
	[DT_NM] [nvarchar](100) NULL,
	[DT_TS] [datetime] NULL,
	[IS_TP_TS] [bit] NULL,
	[DT_LAT] [nvarchar](50) NULL,
	[DT_LON] [nvarchar](50) NULL,
	[TP_STATUS] [nvarchar](5) NULL,
	[TP_UPDATE_TS] [datetime] NULL,
	[ACTIVE] [bit] NULL,
	[CREATION_USER_ID] [bigint] NULL,
	[CREATION_DT] [datetime] NULL,
	[UPDATE_USER_ID] [bigint] NULL,
	[UPDATE_DT] [datetime] NULL
)
GO
-- Work authorizations: the templates and signature types downloaded from the master service, the manual
-- data and check boxes filled in, the templates as signed, the signatures with their strokes, and the e-mail queue.
CREATE TABLE [dbo].[WORKAUTH_TYPE](
	[GUID_TX] [nvarchar](50) NOT NULL PRIMARY KEY,
	[FRANID] [nvarchar](50) NULL,
	[PRI_ACCT_CD] [nvarchar](50) NULL,
	[WORK_NM] [nvarchar](200) NULL,
	[WA_TEMPLATE_DESCRIPTION] [nvarchar](max) NULL
)
GO
CREATE TABLE [dbo].[SIGNATURE_DETAILS](
	[GUID_TX] [nvarchar](50) NOT NULL PRIMARY KEY,
	[SIG_NM] [nvarchar](200) NULL
)
GO
CREATE TABLE [dbo].[WORKTYPE_SIGNTYPE_REL](
	[GUID_TX] [nvarchar](50) NOT NULL PRIMARY KEY,
	[WORK_TYPE_GUID] [nvarchar](50) NULL,
	[SIGN_TYPE_GUID] [nvarchar](50) NULL
)
GO
CREATE TABLE [dbo].[WORKAUTH_MANUALDATA](
	[TEMPLATE_ID] [nvarchar](50) NOT NULL,
	[JOB_NO] [nvarchar](200) NOT NULL,
	[FRANID] [nvarchar](50) NOT NULL,
	[KEYCODE] [nvarchar](200) NOT NULL,
	[VALUE] [nvarchar](max) NULL,
	PRIMARY KEY ([TEMPLATE_ID], [JOB_NO], [FRANID], [KEYCODE])
)
GO
CREATE TABLE [dbo].[WORKAUTH_TEMPLATE_STORE](
	[GUID_TX] [nvarchar](50) NOT NULL PRIMARY KEY,
	[LOSS_GUID] [nvarchar](50) NULL,
	[TEMPLATE_GUID] [nvarchar](50) NULL,
	[TEMPLATE_DESC] [nvarchar](max) NULL
)
GO
CREATE TABLE [dbo].[WORKAUTH_SIGNATURE](
	[GUID_TX] [nvarchar](50) NOT NULL PRIMARY KEY,
	[LOSS_GUID] [nvarchar](50) NULL,
	[REL_GUID] [nvarchar](50) NULL,
	[SIGN_TYPE_GUID] [nvarchar](50) NULL,
	[FRANID] [nvarchar](50) NULL,
	[PRI_ACCT_CD] [nvarchar](50) NULL,
	[TEMPLATE_STORE_GUID] [nvarchar](50) NULL,
	[SIG_DT] [datetime] NULL
)
GO
CREATE TABLE [dbo].[SKETCH_NAME](
	[GUID_TX] [nvarchar](50) NOT NULL PRIMARY KEY,
	[LOSS_GUID] [nvarchar](50) NULL,
	[PARENT_GUID] [nvarchar](50) NULL,
	[NOTE_TYPE] [nvarchar](50) NULL,
	[SKETCH_NM] [nvarchar](200) NULL,
	[USER_NM] [nvarchar](200) NULL
)
GO
CREATE TABLE [dbo].[SKETCH_DETAIL](
	[GUID_TX] [nvarchar](50) NOT NULL PRIMARY KEY,
	[LOSS_GUID] [nvarchar](50) NULL,
	[SKETCH_GUID] [nvarchar](50) NULL,
	[LINE_NO] [bigint] NULL,
	[COLOR] [nvarchar](50) NULL,
	[POINTS] [nvarchar](max) NULL
)
GO
CREATE TABLE [dbo].[WORKAUTH_EMAIL](
	[GUID_TX] [nvarchar](50) NOT NULL PRIMARY KEY,
	[LOSS_GUID] [nvarchar](50) NULL,
	[TemplateIds] [nvarchar](max) NULL,
	[EMAIL_FROM] [nvarchar](max) NULL,
	[EMAIL_TO] [nvarchar](max) NULL,
	[EMAIL_CC] [nvarchar](max) NULL,
	[EMAIL_BCC] [nvarchar](max) NULL,
	[EMAIL_SUB_TX] [nvarchar](500) NULL,
	[EMAIL_BODY] [nvarchar](max) NULL,
	[EMAIL_TS] [datetime] NULL,
	[SEND_STATUS] [bit] NULL,
	[ACTIVE] [bit] NULL
)
GO
-- Asset tracking and contents: the holders of assets (trucks, warehouses, a loss's boxes of contents) and
-- the assets and contents items with where they are (a truck, a warehouse, a loss, an employee) and the box they are
-- in; SERVER_STATUS is 0 while a move waits to reach the master service.
CREATE TABLE [dbo].[CONTENT_HOLDER](
	[GUID_TX] [nvarchar](50) NOT NULL PRIMARY KEY,
	[HOLDER_NM] [nvarchar](200) NULL,
	[BARCODE] [nvarchar](100) NULL,
	[HOLDER_TYPE] [nvarchar](20) NULL,
	[REF_ID] [nvarchar](50) NULL,
	[NOTE_TX] [nvarchar](max) NULL,
	[FRANID] [nvarchar](50) NULL,
	[PRI_ACCT_CD] [nvarchar](50) NULL,
	[ACTIVE] [bit] NULL
)
GO
CREATE TABLE [dbo].[CONTENT_HOLDER_DETAILS](
	[GUID_TX] [nvarchar](50) NOT NULL PRIMARY KEY,
	[ITEM_NM] [nvarchar](200) NULL,
	[BARCODE] [nvarchar](100) NULL,
	[REF_ID] [nvarchar](50) NULL,
	[REF_TYPE] [nvarchar](20) NULL,
	[PARENT_ID] [nvarchar](50) NULL,
	[DAMAGED] [bit] NULL,
	[ENTITY_CATEGORY_CD] [nvarchar](50) NULL,
	[ENTITY_CATEGORY_NM] [nvarchar](200) NULL,
	[FRANID] [nvarchar](50) NULL,
	[PRI_ACCT_CD] [nvarchar](50) NULL,
	[USER_ID] [bigint] NULL,
	[TIMESTAMP] [datetime] NULL,
	[SERVER_STATUS] [bit] NULL,
	[ACTIVE] [bit] NULL
)
GO
-- Commercial items: the equipment, materials and tools that can be put on a loss (from the asset sync), and
-- what was put on a loss per day and user (a saved item and its lines).
CREATE TABLE [dbo].[COMMERCIAL_ITEM](
	[ID] [nvarchar](50) NOT NULL PRIMARY KEY,
	[NAME] [nvarchar](200) NULL,
	[DESCRIPTION] [nvarchar](500) NULL,
	[TYPE] [nvarchar](50) NULL,
	[SUBTYPE] [nvarchar](50) NULL
)
GO
CREATE TABLE [dbo].[COMMERCIAL_SAVED_ITEM](
	[GUID_TX] [nvarchar](50) NOT NULL PRIMARY KEY,
	[PROJECT_ID] [nvarchar](50) NULL,
	[TIMESTAMP] [datetime] NULL,
	[USER_ID] [bigint] NULL,
	[ACTIVE] [bit] NULL
)
GO
CREATE TABLE [dbo].[COMMERCIAL_SAVED_ITEMS](
	[GUID_TX] [nvarchar](50) NOT NULL PRIMARY KEY,
	[PARENT_ID] [nvarchar](50) NULL,
	[ITEM_ID] [nvarchar](50) NULL,
	[ITEM_QTY] [float] NULL,
	[ACTIVE] [bit] NULL
)
GO
-- Rules of the workflow by type (ACTITEM: an action item is created when QUERY_TX, with {0} the loss, returns a value).
CREATE TABLE [dbo].[RULE_STATUS](
	[RULE_ID_NB] [bigint] IDENTITY(1,1) NOT NULL PRIMARY KEY,
	[RULE_TYPE_CD] [nvarchar](20) NOT NULL,
	[TEXT_CODE] [nvarchar](50) NULL,
	[TEXT_MESSAGE] [nvarchar](500) NULL,
	[QUERY_TX] [nvarchar](max) NULL,
	[FRANID] [nvarchar](50) NULL,
	[ACTIVE] [bit] NULL
)
GO
-- Pictures, notes and documents: the pictures and videos of a loss (CAMERA_IMAGES, files in the picture
-- folder), the pick lists of note categories (27) and visibilities (75), the users' permission tokens by franchise
-- (USER_TOKENS), and the document library (DOCUMENTS). The
-- notes of a loss are COMMENTS rows (PARENT_TYPE NOTES) with their category, visibility and upload columns.
CREATE TABLE [dbo].[CAMERA_IMAGES](
	[GUID_TX] [nvarchar](50) NOT NULL PRIMARY KEY,
	[LOSS_GUID] [nvarchar](50) NULL,
	[PARENT_ID] [nvarchar](50) NULL,
	[PARENT_TYPE] [nvarchar](50) NULL,
	[IMAGE_NM] [nvarchar](260) NULL,
	[FILE_PATH] [nvarchar](max) NULL,
	[MEDIA_TYPE] [int] NULL,
	[SEQ_NB] [int] NULL,
	[TAG] [nvarchar](100) NULL,
	[NOTE] [nvarchar](max) NULL,
	[LATITUDE] [float] NULL,
	[LONGITUDE] [float] NULL,
	[EDIT_STATUS] [nvarchar](50) NULL,
	[CLOUD_UPLOAD_STATUS] [int] NULL,
	[CREATION_DT] [datetime] NULL
)
GO
CREATE TABLE [dbo].[PICKLIST](
	[PLST_ID_NB] [int] NOT NULL,
	[PLST_CD_TX] [nvarchar](50) NOT NULL,
	[PLST_DS_TX] [nvarchar](200) NULL,
	[SORT_NB] [int] NULL,
	[ACTIVE] [bit] NULL
)
GO
INSERT INTO [dbo].[PICKLIST] ([PLST_ID_NB], [PLST_CD_TX], [PLST_DS_TX], [SORT_NB], [ACTIVE]) VALUES (27, 'GEN', 'General', 1, 1)
GO
INSERT INTO [dbo].[PICKLIST] ([PLST_ID_NB], [PLST_CD_TX], [PLST_DS_TX], [SORT_NB], [ACTIVE]) VALUES (27, 'DRY', 'Drying', 2, 1)
GO
INSERT INTO [dbo].[PICKLIST] ([PLST_ID_NB], [PLST_CD_TX], [PLST_DS_TX], [SORT_NB], [ACTIVE]) VALUES (27, 'CUST', 'Customer', 3, 1)
GO
INSERT INTO [dbo].[PICKLIST] ([PLST_ID_NB], [PLST_CD_TX], [PLST_DS_TX], [SORT_NB], [ACTIVE]) VALUES (27, 'XN', 'XactAnalysis', 4, 1)
GO
INSERT INTO [dbo].[PICKLIST] ([PLST_ID_NB], [PLST_CD_TX], [PLST_DS_TX], [SORT_NB], [ACTIVE]) VALUES (27, 'SYMBILITY', 'Symbility', 5, 1)
GO
INSERT INTO [dbo].[PICKLIST] ([PLST_ID_NB], [PLST_CD_TX], [PLST_DS_TX], [SORT_NB], [ACTIVE]) VALUES (75, 'PB', 'Public', 1, 1)
GO
INSERT INTO [dbo].[PICKLIST] ([PLST_ID_NB], [PLST_CD_TX], [PLST_DS_TX], [SORT_NB], [ACTIVE]) VALUES (75, 'PR', 'Private', 2, 1)
GO
CREATE TABLE [dbo].[USER_TOKENS](
	[USER_NAME] [nvarchar](200) NOT NULL,
	[FRANID] [nvarchar](50) NOT NULL,
	[TOKEN_NM] [nvarchar](100) NOT NULL
)
GO
CREATE TABLE [dbo].[DOCUMENTS](
	[GUID_TX] [nvarchar](50) NOT NULL PRIMARY KEY,
	[DOCUMENT_NM] [nvarchar](260) NULL,
	[DOCUMENT_URL] [nvarchar](max) NULL,
	[FILE_PATH] [nvarchar](max) NULL,
	[ACTIVE] [bit] NULL
)
GO
-- Line items, macro rules, pricing and action items (021 LevelAreaLineItems, RuleManagement, LossPricing, ActionUtils).
-- The estimate items of a vendor (insurance company): categories and their items, with the unit price of each.
CREATE TABLE [dbo].[VENDOR](
	[VENDOR_CODE] [nvarchar](50) NOT NULL PRIMARY KEY,
	[INSURANCE_COMPANY] [nvarchar](200) NULL
)
GO
CREATE TABLE [dbo].[ITEM_CATEGORY](
	[CAT_CD] [nvarchar](20) NOT NULL,
	[CAT_DESC] [nvarchar](200) NULL,
	[VENDOR_CODE] [nvarchar](50) NULL
)
GO
CREATE TABLE [dbo].[ITEM_MASTER](
	[CAT_CD] [nvarchar](20) NOT NULL,
	[ITEM_CD] [nvarchar](20) NOT NULL,
	[ITEM_DESC] [nvarchar](500) NULL,
	[UNIT_CD] [nvarchar](10) NULL,
	[VENDOR_CODE] [nvarchar](50) NULL
)
GO
-- The line items of a room (PARENT_ID_TX: the DRY_AREA's GUID_TX): quantity or its calculation, activity and notes.
CREATE TABLE [dbo].[LINE_ITEM](
	[GUID_TX] [nvarchar](50) NOT NULL PRIMARY KEY,
	[PARENT_ID_TX] [nvarchar](50) NULL,
	[CAT_CD] [nvarchar](20) NULL,
	[ITEM_CD] [nvarchar](20) NULL,
	[ACTIVITY] [nvarchar](20) NULL,
	[NOTES] [nvarchar](max) NULL,
	[CALC_TX] [nvarchar](200) NULL,
	[QTY] [float] NULL,
	[VENDOR_CODE] [nvarchar](50) NULL,
	[ACTIVE] [bit] NULL
)
GO
-- Macro rules: a named set of items that is applied to a room at once.
CREATE TABLE [dbo].[RULE_NAME](
	[GUID_TX] [nvarchar](50) NOT NULL PRIMARY KEY,
	[RULE_NM] [nvarchar](200) NULL,
	[RULE_DESC] [nvarchar](500) NULL,
	[VENDOR_CODE] [nvarchar](50) NULL,
	[ACTIVE] [bit] NULL
)
GO
CREATE TABLE [dbo].[RULE_ITEM](
	[GUID_TX] [nvarchar](50) NOT NULL PRIMARY KEY,
	[PARENT_ID_TX] [nvarchar](50) NULL,
	[CAT_CD] [nvarchar](20) NULL,
	[ITEM_CD] [nvarchar](20) NULL,
	[ITEM_DESC] [nvarchar](500) NULL,
	[CALC_TX] [nvarchar](200) NULL,
	[VENDOR_CODE] [nvarchar](50) NULL,
	[ACTIVE] [bit] NULL
)
GO
INSERT INTO [dbo].[RULE_STATUS] ([RULE_TYPE_CD], [TEXT_CODE], [TEXT_MESSAGE], [QUERY_TX], [ACTIVE]) VALUES ('ACTITEM', 'NOCHAMBER', 'Set up the drying chambers of the loss.', 'SELECT 1 FROM LOSS WHERE GUID_TX = ''{0}'' AND NOT EXISTS (SELECT 1 FROM DRY_CHAMBER WHERE PARENT_ID_TX = ''{0}'' AND IsNull(ACTIVE, 1) = 1)', 1)
GO
-- Price lists (downloaded), the default price list of a loss, adjustments and those applied to a loss.
CREATE TABLE [dbo].[PRICE_LIST](
	[PRICE_LIST_ID] [bigint] NOT NULL PRIMARY KEY,
	[PRICE_LIST_NM] [nvarchar](200) NULL,
	[ZIP_CD] [nvarchar](20) NULL,
	[FRANID] [nvarchar](50) NULL,
	[PRI_ACCT_CD] [nvarchar](50) NULL
)
GO
CREATE TABLE [dbo].[PRICE_LIST_ITEM](
	[PRICE_LIST_ID] [bigint] NOT NULL,
	[CAT_CD] [nvarchar](20) NOT NULL,
	[ITEM_CD] [nvarchar](20) NOT NULL,
	[ACTIVITY] [nvarchar](20) NULL,
	[UNIT_PRICE] [float] NULL
)
GO
CREATE TABLE [dbo].[LOSS_PRICE_LIST](
	[LOSS_ID] [nvarchar](50) NOT NULL PRIMARY KEY,
	[PRICE_LIST_ID] [bigint] NOT NULL
)
GO
CREATE TABLE [dbo].[ADJUSTMENT](
	[ADJ_ID] [bigint] NOT NULL PRIMARY KEY,
	[ADJ_NM] [nvarchar](200) NULL,
	[ADJ_TYPE] [nvarchar](10) NULL,
	[RATE] [float] NULL
)
GO
CREATE TABLE [dbo].[LOSS_ADJUSTMENT](
	[LOSS_ID] [nvarchar](50) NOT NULL,
	[ADJ_ID] [bigint] NOT NULL,
	[RATE] [float] NULL
)
GO
-- Worksheets (downloaded): named lists of category items to pick line items from.
CREATE TABLE [dbo].[WORKSHEET_MASTER](
	[WORKSHEET_ID] [bigint] NOT NULL PRIMARY KEY,
	[WORKSHEET_NM] [nvarchar](200) NULL,
	[FRANID] [nvarchar](50) NULL,
	[PRI_ACCT_CD] [nvarchar](50) NULL
)
GO
CREATE TABLE [dbo].[WORKSHEET_DETAIL](
	[WORKSHEET_ID] [bigint] NOT NULL,
	[CAT_CD] [nvarchar](20) NOT NULL,
	[ITEM_CD] [nvarchar](20) NOT NULL
)
GO
-- Action items of a loss (PROJECT_ID) and the status each user gave them (C created, A acknowledged, D done, I ignored).
CREATE TABLE [dbo].[ACTION_ITEM](
	[GUID_TX] [nvarchar](50) NOT NULL PRIMARY KEY,
	[PROJECT_ID] [nvarchar](50) NULL,
	[ACT_NM] [nvarchar](500) NULL,
	[ACT_DESC] [nvarchar](max) NULL,
	[ACTIVE] [bit] NULL,
	[CREATED_BY] [nvarchar](100) NULL,
	[IS_DEVICE] [bit] NULL,
	[IS_PRIVATE] [bit] NULL,
	[CREATION_DT] [datetime] NULL,
	[CREATION_USER_ID] [nvarchar](50) NULL,
	[PRI_ACCT_CD] [nvarchar](50) NULL,
	[ASSIGN_ID] [nvarchar](50) NULL,
	[ASSIGN_NM] [nvarchar](200) NULL,
	[DUE_DT] [datetime] NULL,
	[IS_UPLOADED] [bit] NULL
)
GO
CREATE TABLE [dbo].[ACTION_ITEM_STATUS](
	[ACT_ID] [nvarchar](50) NOT NULL,
	[STATUS_CD] [nvarchar](5) NOT NULL,
	[USER_NM] [nvarchar](100) NULL,
	[STATUS_DT] [datetime] NULL,
	[IS_UPLOADED] [bit] NULL
)
GO
-- Smart forms (021 FormManager, ZenveTo.DynamicForms): forms of a type (LOSS, LINEITEM, ...), their fields (a field whose
-- PARENT_FIELD_ID is set is an option of a radio, list or drop-down field), the expressions that a field's value sets off
-- (Visibility of another field, Popup message), and the saved records with a value per field.
CREATE TABLE [dbo].[SMART_FORM](
	[FORM_ID] [nvarchar](50) NOT NULL PRIMARY KEY,
	[FORM_NM] [nvarchar](200) NULL,
	[FORM_DESC] [nvarchar](500) NULL,
	[FORM_TYPE] [nvarchar](50) NULL,
	[FRANID] [nvarchar](50) NULL,
	[ACTIVE] [bit] NULL
)
GO
CREATE TABLE [dbo].[SMART_FIELD](
	[FIELD_ID] [nvarchar](50) NOT NULL PRIMARY KEY,
	[FORM_ID] [nvarchar](50) NULL,
	[PARENT_FIELD_ID] [nvarchar](50) NULL,
	[CAPTION] [nvarchar](500) NULL,
	[FIELD_TYPE] [nvarchar](20) NULL,
	[TEXT_TYPE] [nvarchar](20) NULL,
	[IS_MULTILINE] [bit] NULL,
	[ATTRIBUTE_CD] [nvarchar](50) NULL,
	[DATA_SOURCE_NM] [nvarchar](100) NULL,
	[IS_READONLY] [bit] NULL,
	[IS_REQUIRED] [bit] NULL,
	[VALIDATION_EXP] [nvarchar](500) NULL,
	[VALIDATION_MSG] [nvarchar](500) NULL,
	[DEFAULT_VALUE] [nvarchar](500) NULL,
	[ROW_NB] [int] NULL,
	[ACTIVE] [bit] NULL
)
GO
CREATE TABLE [dbo].[SMART_FIELD_EXPRESSION](
	[EXPRESSION_ID] [nvarchar](50) NOT NULL PRIMARY KEY,
	[SOURCE_FIELD_ID] [nvarchar](50) NULL,
	[FIELD_ID] [nvarchar](50) NULL,
	[EXPRESSION_TYPE] [nvarchar](20) NULL,
	[OPERATOR_CD] [nvarchar](10) NULL,
	[EXPRESSION_VALUE] [nvarchar](500) NULL,
	[EXPRESSION_MSG] [nvarchar](1000) NULL,
	[FRANID] [nvarchar](50) NULL
)
GO
CREATE TABLE [dbo].[SMART_RECORD](
	[RECORD_ID] [nvarchar](50) NOT NULL PRIMARY KEY,
	[FORM_ID] [nvarchar](50) NULL,
	[PARENT_ID] [nvarchar](50) NULL,
	[PARENT_NM] [nvarchar](200) NULL,
	[CREATION_DT] [datetime] NULL
)
GO
CREATE TABLE [dbo].[SMART_FIELD_VALUE](
	[RECORD_ID] [nvarchar](50) NOT NULL,
	[FIELD_ID] [nvarchar](50) NOT NULL,
	[FIELD_VALUE] [nvarchar](max) NULL
)
GO
-- Words of a smart-form expression's message that are replaced before it is shown (SRCTXT by REPTXT).
CREATE TABLE [dbo].[SMART_MSG_REPLACE](
	[EXPRESSION_ID] [nvarchar](50) NOT NULL,
	[SRCTXT] [nvarchar](200) NULL,
	[REPTXT] [nvarchar](200) NULL,
	[FRANID] [nvarchar](50) NULL
)
GO
-- Tracking items (021 LevelAreaLineItems): the affected and demolished amount of a material (DRY_MOISTURE_CONTENT) in a room.
CREATE TABLE [dbo].[TRACKING_ITEM](
	[GUID_TX] [nvarchar](50) NOT NULL PRIMARY KEY,
	[AREA_ID] [nvarchar](50) NULL,
	[MATERIAL_ID] [nvarchar](50) NULL,
	[MATERIAL_NM] [nvarchar](200) NULL,
	[AFFECTED_VAL] [float] NULL,
	[DEMOLITION_VAL] [float] NULL,
	[ACTIVE] [bit] NULL
)
GO
-- Moisture mapping: the moisture meters of a franchise (a meter's readings are valid from LOW_RANGE to HIGH_RANGE).
CREATE TABLE [dbo].[DRY_MOISTURE_METER](
	[METER_ID_TX] [nvarchar](50) NOT NULL PRIMARY KEY,
	[METER_NM] [nvarchar](100) NULL,
	[LOW_RANGE] [float] NULL,
	[HIGH_RANGE] [float] NULL,
	[PRI_ACCT_CD] [nvarchar](50) NULL,
	[FRANID] [nvarchar](50) NULL,
	[ACTIVE] [bit] NULL
)
GO
-- Floor plan and equipment: the "other" equipment of a franchise and account, by kind, which the floor
-- planner's Other tool offers.
CREATE TABLE [dbo].[OTHER_EQUIPMENT](
	[FRANID] [nvarchar](50) NULL,
	[PRI_ACCT_CD] [nvarchar](50) NULL,
	[EQUIP_TYPE_NM] [nvarchar](100) NULL,
	[EQUIP_NM] [nvarchar](100) NULL,
	[ACTIVE] [bit] NULL
)
GO
-- Equipment of outside equipment trackers, downloaded with the third-party equipment (GETTHIRDPARTYEQP).
CREATE TABLE [dbo].[EXTERNAL_EQUIPMENT](
	[EQUIPMENT_ID] [nvarchar](50) NOT NULL,
	[BARCODE_TX] [nvarchar](100) NULL,
	[EQUIPMENT_TYPE] [nvarchar](100) NULL,
	[SUB_TYPE] [nvarchar](100) NULL,
	[SITE_ID] [nvarchar](50) NULL,
	[SITE_NM] [nvarchar](200) NULL,
	[FRANID] [nvarchar](50) NULL
)
GO
-- Background services: the rule statuses of each franchise, as the master service sends them.
CREATE TABLE [dbo].[FRANCHISE_RULE_STATUS](
	[FRANID] [nvarchar](50) NOT NULL,
	[RULE_ID] [nvarchar](50) NOT NULL,
	[RULE_TYPE] [nvarchar](50) NULL,
	[STATUS] [nvarchar](100) NULL
)
GO
-- Floor plan: the text notes on the sketch pad of a level, with their place on it.
CREATE TABLE [dbo].[ANNOTATION](
	[GUID_TX] [nvarchar](50) NOT NULL PRIMARY KEY,
	[LOSS_ID_TX] [nvarchar](50) NULL,
	[LEVEL_ID_TX] [nvarchar](50) NULL,
	[AnnotationPointX] [float] NULL,
	[AnnotationPointY] [float] NULL,
	[ANNOTATION_TX] [nvarchar](max) NULL,
	[ACTIVE] [bit] NULL
)
GO
-- Dates of a loss: the date rules of the dates screen. SLA: at most VALUE_TX hours from date TYPE1_CD to
-- date TYPE2_CD; BACKDATE: date DT_CD at most VALUE_TX hours in the past. A rule with a FRANID applies to that
-- franchise only; NOTE_REQUIRED lets the user go on with a note.
CREATE TABLE [dbo].[DATE_SLA_RULE](
	[RULE_ID_NB] [bigint] IDENTITY(1,1) NOT NULL PRIMARY KEY,
	[RULE_TYPE_CD] [nvarchar](20) NOT NULL,
	[TYPE1_CD] [nvarchar](5) NULL,
	[TYPE2_CD] [nvarchar](5) NULL,
	[DT_CD] [nvarchar](5) NULL,
	[VALUE_TX] [nvarchar](20) NULL,
	[MESSAGE_TX] [nvarchar](500) NULL,
	[NOTE_REQUIRED] [bit] NULL,
	[FRANID] [nvarchar](50) NULL,
	[ACTIVE] [bit] NULL
)
GO
-- Floor plan and equipment: the dehumidifier recommendation method that an insurance company's program
-- prescribes for its losses (SIMPLE_FL 1 simple, 0 detailed).
CREATE TABLE [dbo].[RECOMMENDATION_SLA](
	[INSURANCE_NM] [nvarchar](200) NOT NULL PRIMARY KEY,
	[SIMPLE_FL] [bit] NOT NULL
)
GO
-- Pictures (picture wizard): the tags a picture may carry, in their order; a tag's guideline query lists
-- the ids of the loss's entities (@LossId, @Type, @Code) that should have pictures of that tag.
CREATE TABLE [dbo].[PICTURE_TAGS](
	[TAG_CD] [nvarchar](50) NOT NULL PRIMARY KEY,
	[TAG_NM] [nvarchar](100) NULL,
	[ENTITY_TYPE] [nvarchar](50) NULL,
	[ENTITY_QUERY] [nvarchar](max) NULL,
	[SORT_NB] [int] NULL
)
GO
-- Pricing by room (017 ucPricing): a price list's price per affected square foot for the rooms of a water
-- category and drying class (CAT_ID 0: the list's minimum charge for a room).
CREATE TABLE [dbo].[PRICE_LIST_CLASS](
	[PRICE_LIST_ID] [bigint] NOT NULL,
	[CAT_ID] [bigint] NOT NULL,
	[CLS_ID] [bigint] NOT NULL,
	[UNIT_PRICE] [float] NULL
)
GO
INSERT INTO [dbo].[UserConfigurations] ([USER_ID], [TYPE], [CONFIG_VALUE]) VALUES ('APPID', 'APPID', 'TORRERIO_TABPC_7.1.5_DB_317')
GO
-- Start, home window and downloads: the master data of the downloads screen and the workflows' steps
-- (a franchise's own, else the default ones of no franchise), which the home window lists for a loss.
CREATE TABLE [dbo].[WORKFLOW_STEPS](
	[WORKFLOW_ID] [nvarchar](50) NOT NULL,
	[FRANID] [nvarchar](50) NULL,
	[INSURANCE_ID] [nvarchar](50) NULL,
	[JOB_TYPE] [nvarchar](50) NULL,
	[STEP_ORDER] [int] NULL,
	[WF_NAME] [nvarchar](100) NULL,
	[WF_LINK] [nvarchar](100) NULL,
	[IS_LOSS_SPECIFIC] [bit] NULL
)
GO
INSERT INTO [dbo].[WORKFLOW_STEPS] ([WORKFLOW_ID], [FRANID], [INSURANCE_ID], [JOB_TYPE], [STEP_ORDER], [WF_NAME], [WF_LINK], [IS_LOSS_SPECIFIC]) VALUES ('DEFAULT', NULL, NULL, NULL, 1, 'Work Authorization', 'WORKAUTHORIZATION', 0)
GO
INSERT INTO [dbo].[WORKFLOW_STEPS] ([WORKFLOW_ID], [FRANID], [INSURANCE_ID], [JOB_TYPE], [STEP_ORDER], [WF_NAME], [WF_LINK], [IS_LOSS_SPECIFIC]) VALUES ('DEFAULT', NULL, NULL, NULL, 2, 'Dates', 'DATES', 0)
GO
INSERT INTO [dbo].[WORKFLOW_STEPS] ([WORKFLOW_ID], [FRANID], [INSURANCE_ID], [JOB_TYPE], [STEP_ORDER], [WF_NAME], [WF_LINK], [IS_LOSS_SPECIFIC]) VALUES ('DEFAULT', NULL, NULL, NULL, 3, 'Floor Plan', 'FLOORPLANNER', 0)
GO
INSERT INTO [dbo].[WORKFLOW_STEPS] ([WORKFLOW_ID], [FRANID], [INSURANCE_ID], [JOB_TYPE], [STEP_ORDER], [WF_NAME], [WF_LINK], [IS_LOSS_SPECIFIC]) VALUES ('DEFAULT', NULL, NULL, NULL, 4, 'Class and Category', 'CLASSNCATEGORY', 0)
GO
INSERT INTO [dbo].[WORKFLOW_STEPS] ([WORKFLOW_ID], [FRANID], [INSURANCE_ID], [JOB_TYPE], [STEP_ORDER], [WF_NAME], [WF_LINK], [IS_LOSS_SPECIFIC]) VALUES ('DEFAULT', NULL, NULL, NULL, 5, 'Damage Info', 'DAMAGEINFO', 0)
GO
INSERT INTO [dbo].[WORKFLOW_STEPS] ([WORKFLOW_ID], [FRANID], [INSURANCE_ID], [JOB_TYPE], [STEP_ORDER], [WF_NAME], [WF_LINK], [IS_LOSS_SPECIFIC]) VALUES ('DEFAULT', NULL, NULL, NULL, 6, 'Drying Chambers', 'DRYCHAMBER', 0)
GO
INSERT INTO [dbo].[WORKFLOW_STEPS] ([WORKFLOW_ID], [FRANID], [INSURANCE_ID], [JOB_TYPE], [STEP_ORDER], [WF_NAME], [WF_LINK], [IS_LOSS_SPECIFIC]) VALUES ('DEFAULT', NULL, NULL, NULL, 7, 'Equipment', 'EQUIPMENT', 0)
GO
INSERT INTO [dbo].[WORKFLOW_STEPS] ([WORKFLOW_ID], [FRANID], [INSURANCE_ID], [JOB_TYPE], [STEP_ORDER], [WF_NAME], [WF_LINK], [IS_LOSS_SPECIFIC]) VALUES ('DEFAULT', NULL, NULL, NULL, 8, 'Air Movers', 'AIRMOVER', 0)
GO
INSERT INTO [dbo].[WORKFLOW_STEPS] ([WORKFLOW_ID], [FRANID], [INSURANCE_ID], [JOB_TYPE], [STEP_ORDER], [WF_NAME], [WF_LINK], [IS_LOSS_SPECIFIC]) VALUES ('DEFAULT', NULL, NULL, NULL, 9, 'Outside', 'OUTSIDE', 0)
GO
INSERT INTO [dbo].[WORKFLOW_STEPS] ([WORKFLOW_ID], [FRANID], [INSURANCE_ID], [JOB_TYPE], [STEP_ORDER], [WF_NAME], [WF_LINK], [IS_LOSS_SPECIFIC]) VALUES ('DEFAULT', NULL, NULL, NULL, 10, 'Drying Environment', 'DRYINGENV', 0)
GO
INSERT INTO [dbo].[WORKFLOW_STEPS] ([WORKFLOW_ID], [FRANID], [INSURANCE_ID], [JOB_TYPE], [STEP_ORDER], [WF_NAME], [WF_LINK], [IS_LOSS_SPECIFIC]) VALUES ('DEFAULT', NULL, NULL, NULL, 11, 'Moisture Map', 'MOISTUREMAP', 0)
GO
INSERT INTO [dbo].[WORKFLOW_STEPS] ([WORKFLOW_ID], [FRANID], [INSURANCE_ID], [JOB_TYPE], [STEP_ORDER], [WF_NAME], [WF_LINK], [IS_LOSS_SPECIFIC]) VALUES ('DEFAULT', NULL, NULL, NULL, 12, 'Readings', 'READINGS', 0)
GO
INSERT INTO [dbo].[WORKFLOW_STEPS] ([WORKFLOW_ID], [FRANID], [INSURANCE_ID], [JOB_TYPE], [STEP_ORDER], [WF_NAME], [WF_LINK], [IS_LOSS_SPECIFIC]) VALUES ('DEFAULT', NULL, NULL, NULL, 13, 'Pictures', 'PICTURE', 0)
GO
INSERT INTO [dbo].[WORKFLOW_STEPS] ([WORKFLOW_ID], [FRANID], [INSURANCE_ID], [JOB_TYPE], [STEP_ORDER], [WF_NAME], [WF_LINK], [IS_LOSS_SPECIFIC]) VALUES ('DEFAULT', NULL, NULL, NULL, 14, 'Notes', 'NOTES', 0)
GO
INSERT INTO [dbo].[WORKFLOW_STEPS] ([WORKFLOW_ID], [FRANID], [INSURANCE_ID], [JOB_TYPE], [STEP_ORDER], [WF_NAME], [WF_LINK], [IS_LOSS_SPECIFIC]) VALUES ('DEFAULT', NULL, NULL, NULL, 15, 'Action Items', 'ACTIONITEM', 0)
GO
INSERT INTO [dbo].[WORKFLOW_STEPS] ([WORKFLOW_ID], [FRANID], [INSURANCE_ID], [JOB_TYPE], [STEP_ORDER], [WF_NAME], [WF_LINK], [IS_LOSS_SPECIFIC]) VALUES ('DEFAULT', NULL, NULL, NULL, 16, 'Smart Items', 'SMARTITEMS', 0)
GO
INSERT INTO [dbo].[WORKFLOW_STEPS] ([WORKFLOW_ID], [FRANID], [INSURANCE_ID], [JOB_TYPE], [STEP_ORDER], [WF_NAME], [WF_LINK], [IS_LOSS_SPECIFIC]) VALUES ('DEFAULT', NULL, NULL, NULL, 17, 'Tracking Items', 'TRACKINGITEMS', 0)
GO
INSERT INTO [dbo].[WORKFLOW_STEPS] ([WORKFLOW_ID], [FRANID], [INSURANCE_ID], [JOB_TYPE], [STEP_ORDER], [WF_NAME], [WF_LINK], [IS_LOSS_SPECIFIC]) VALUES ('DEFAULT', NULL, NULL, NULL, 18, 'Contents', 'CONTENTMANAGEMENT', 0)
GO
INSERT INTO [dbo].[WORKFLOW_STEPS] ([WORKFLOW_ID], [FRANID], [INSURANCE_ID], [JOB_TYPE], [STEP_ORDER], [WF_NAME], [WF_LINK], [IS_LOSS_SPECIFIC]) VALUES ('DEFAULT', NULL, NULL, NULL, 19, 'Line Items', 'LINEITEMS', 0)
GO
INSERT INTO [dbo].[WORKFLOW_STEPS] ([WORKFLOW_ID], [FRANID], [INSURANCE_ID], [JOB_TYPE], [STEP_ORDER], [WF_NAME], [WF_LINK], [IS_LOSS_SPECIFIC]) VALUES ('DEFAULT', NULL, NULL, NULL, 20, 'Estimate', 'ESTIMATE', 0)
GO
INSERT INTO [dbo].[WORKFLOW_STEPS] ([WORKFLOW_ID], [FRANID], [INSURANCE_ID], [JOB_TYPE], [STEP_ORDER], [WF_NAME], [WF_LINK], [IS_LOSS_SPECIFIC]) VALUES ('DEFAULT', NULL, NULL, NULL, 21, 'Custom Pricing', 'CUSTOMPRICING', 0)
GO
INSERT INTO [dbo].[WORKFLOW_STEPS] ([WORKFLOW_ID], [FRANID], [INSURANCE_ID], [JOB_TYPE], [STEP_ORDER], [WF_NAME], [WF_LINK], [IS_LOSS_SPECIFIC]) VALUES ('DEFAULT', NULL, NULL, NULL, 22, 'Timecard', 'TIMECARD', 0)
GO
INSERT INTO [dbo].[WORKFLOW_STEPS] ([WORKFLOW_ID], [FRANID], [INSURANCE_ID], [JOB_TYPE], [STEP_ORDER], [WF_NAME], [WF_LINK], [IS_LOSS_SPECIFIC]) VALUES ('DEFAULT', NULL, NULL, NULL, 23, 'Report', 'REPORT', 0)
GO
INSERT INTO [dbo].[WORKFLOW_STEPS] ([WORKFLOW_ID], [FRANID], [INSURANCE_ID], [JOB_TYPE], [STEP_ORDER], [WF_NAME], [WF_LINK], [IS_LOSS_SPECIFIC]) VALUES ('DEFAULT', NULL, NULL, NULL, 24, 'Export', 'EXPORTLOSS', 0)
GO
CREATE TABLE [dbo].[FRANCHISE](
	[FRANID] [nvarchar](50) NOT NULL,
	[FRAN_NM] [nvarchar](200) NULL,
	[ADDRESS_TX] [nvarchar](500) NULL,
	[PHONE_NB] [nvarchar](50) NULL,
	[EMAIL_ID] [nvarchar](200) NULL
)
GO
CREATE TABLE [dbo].[INSURANCE_COMPANY](
	[INS_ID] [nvarchar](50) NOT NULL,
	[INS_NM] [nvarchar](200) NULL,
	[FRANID] [nvarchar](50) NULL
)
GO
CREATE TABLE [dbo].[EQUIPMENT](
	[EQUIPMENT_ID] [nvarchar](50) NOT NULL,
	[EQUIPMENT_NM] [nvarchar](200) NULL,
	[EQUIPMENT_TYPE] [nvarchar](100) NULL,
	[FRANID] [nvarchar](50) NULL
)
GO
CREATE TABLE [dbo].[EQUIPMENT_DETAIL](
	[EQUIPMENT_ID] [nvarchar](50) NOT NULL,
	[SERIAL_NB] [nvarchar](100) NULL,
	[BARCODE_TX] [nvarchar](100) NULL,
	[FRANID] [nvarchar](50) NULL
)
GO
CREATE TABLE [dbo].[NOTE_MACRO](
	[MACRO_ID] [nvarchar](50) NOT NULL,
	[MACRO_NM] [nvarchar](200) NULL,
	[MACRO_TX] [nvarchar](max) NULL,
	[FRANID] [nvarchar](50) NULL
)
GO
CREATE TABLE [dbo].[ASSET_TYPE](
	[TYPE_ID] [nvarchar](50) NOT NULL,
	[TYPE_NM] [nvarchar](200) NULL,
	[FRANID] [nvarchar](50) NULL
)
GO
CREATE TABLE [dbo].[COUNTRY](
	[CODE] [nvarchar](10) NOT NULL,
	[NAME] [nvarchar](100) NULL
)
GO
INSERT INTO [dbo].[COUNTRY] ([CODE], [NAME]) VALUES ('US', 'United States')
GO
INSERT INTO [dbo].[COUNTRY] ([CODE], [NAME]) VALUES ('CA', 'Canada')
GO
CREATE TABLE [dbo].[HelpLinks](
	[SCREEN_NAME] [nvarchar](50) NOT NULL,
	[URL_LINK] [nvarchar](500) NULL,
	[VISIBLE] [bit] NULL
)
GO
