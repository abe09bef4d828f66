-- A stand-in for SQL Server with the budget database, which can't be had here.
-- getRBSaccount: a table-valued function: the RBS account (ACCOUNT: its number, NAME) of a BK account record and a
-- correspondent. @nMode and @cObjCode choose nothing here.
-- params: @nMode int, @cObjCode varchar, @nAccount int, @nCorr int
select code as ACCOUNT, name as NAME from rbs_accounts where account = @nAccount and corr = @nCorr
