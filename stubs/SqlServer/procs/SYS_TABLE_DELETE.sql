-- A stand-in for SQL Server with the budget database, which can't be had here.
-- SYS_TABLE_DELETE: drops the values a save put in sys_table under a request id.
-- params: @RID varchar = NULL, @ObjCode varchar = NULL
delete from sys_table where rid = @RID;
