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
