-- A stand-in for SQL Server with the budget database, which can't be had here.
-- SYS_LINK_DELETE: drops the links handed under a request id.
-- params: @RID varchar
delete from sys_link where rid = @RID;
