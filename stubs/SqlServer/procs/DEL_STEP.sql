-- A stand-in for SQL Server with the budget database, which can't be had here.
-- DEL_STEP: deletes the rows of @cTable listed in the temporary table @cTempTable with what belongs to them
-- (the budget database's step deletion; here object_var rows listed in #vol, with their values and records).
-- params: @cTable varchar, @cField varchar, @cTempTable varchar
delete from object_var_values where link_up in (select link from "#vol");
delete from object_var_records where link_up in (select link from "#vol");
delete from object_var where link in (select link from "#vol");
