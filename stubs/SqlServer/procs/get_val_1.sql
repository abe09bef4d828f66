-- A stand-in for SQL Server with the budget database, which can't be had here.
-- get_val_1: a setting's value as a one-row table (column VALUE).
-- params: @cObj varchar, @cProp varchar, @nUser int = NULL
select get_val(@cObj, @cProp, @nUser) as VALUE;
