-- A stand-in for SQL Server with the budget database, which can't be had here.
-- getRBSaccount: a table-valued function: the account of the main budget manager (refer_items of RBS_ACCOUNT) that the
-- personal account @nAccount is opened under. The mode, the document type and the correspondent choose nothing here.
-- params: @nMode int, @cObjCode varchar, @nAccount int, @nCorr int
select i.link as ACCOUNT, i.code as RBS_ACCOUNT, i.name as RBS_NAME from refer_items i where i.list = 'RBS_ACCOUNT' and i.link = @nAccount
