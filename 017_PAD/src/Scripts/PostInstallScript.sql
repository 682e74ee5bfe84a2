-- Run after the version scripts: the database is of version 317 and belongs to this release of the program (APPID).
UPDATE DatabaseVersion SET VersionNo = 317, UpdateDate = GETDATE() WHERE VersionNo < 317;
DELETE FROM UserConfigurations WHERE TYPE = 'APPID';
INSERT INTO UserConfigurations (USER_ID, TYPE, CONFIG_VALUE) VALUES ('APPID', 'APPID', 'TORRERIO_TABPC_7.1.5_DB_317');
