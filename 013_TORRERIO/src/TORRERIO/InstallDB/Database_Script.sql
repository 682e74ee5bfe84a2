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
