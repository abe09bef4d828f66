-- A stand-in for SQL Server with the budget database, which can't be had here.
-- get_val_rec: a table-valued function: the records (RECORD) of a multi-valued setting, common to everybody.
-- params: @cObj varchar, @cProp varchar
select link as RECORD from doc_setting_refers
where object = @cObj and property = @cProp and users = 0
