-- A stand-in for SQL Server with the budget database, which can't be had here.
-- SYS_VALUES_DELETE: drops the values handed under a request id.
-- params: @RID varchar
delete from sys_values where rid = @RID;
