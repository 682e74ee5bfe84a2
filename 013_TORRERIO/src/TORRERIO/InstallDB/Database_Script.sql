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
	[GUID_TX] [nvarchar](50) NOT NULL PRIMARY KEY
)
GO
CREATE TABLE [dbo].[DRY_LEVEL](
	[GUID_TX] [nvarchar](50) NOT NULL PRIMARY KEY,
	[PARENT_ID_TX] [nvarchar](50) NULL,
	[ACTIVE] [bit] NULL
)
GO
CREATE TABLE [dbo].[DRY_AREA](
	[AREA_ID_NB] [bigint] IDENTITY(1,1) NOT NULL PRIMARY KEY,
	[GUID_TX] [nvarchar](50) NULL,
	[PARENT_ID_TX] [nvarchar](50) NULL,
	[ACTIVE] [bit] NULL
)
GO
CREATE TABLE [dbo].[DRY_CHAMBER](
	[CHAMBER_ID_NB] [bigint] IDENTITY(1,1) NOT NULL PRIMARY KEY,
	[COLOR] [nvarchar](50) NULL
)
GO
CREATE TABLE [dbo].[DRY_CHAMBER_AREA](
	[CHAMBER_ID_NB] [bigint] NOT NULL,
	[AREA_ID_NB] [bigint] NOT NULL
)
GO
CREATE TABLE [dbo].[MOISTUREREADING](
	[ParentId] [nvarchar](50) NULL,
	[ACTIVE] [bit] NULL
)
GO
CREATE TABLE [dbo].[USERS](
	[USER_ID] [bigint] NOT NULL PRIMARY KEY,
	[PRI_ACCT_CD] [nvarchar](50) NULL,
	[FRANID] [nvarchar](50) NULL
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
