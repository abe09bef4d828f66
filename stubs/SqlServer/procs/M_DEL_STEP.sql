-- A stand-in for SQL Server with the budget database, which can't be had here.
-- M_DEL_STEP: deletes the settings elements listed in #TEMP with everything under them
-- (the budget database's step deletion; here for object_var only).
-- params: @cTable varchar, @cField varchar, @cTempTable varchar
delete from object_var_values where link_up in (select link from object_var where link_self in (select link from "#TEMP"));
delete from object_var_records where link_up in (select link from object_var where link_self in (select link from "#TEMP"));
delete from object_var where link_self in (select link from "#TEMP");
delete from object_var_values where link_up in (select link from "#TEMP");
delete from object_var_records where link_up in (select link from "#TEMP");
delete from object_var where link in (select link from "#TEMP");
