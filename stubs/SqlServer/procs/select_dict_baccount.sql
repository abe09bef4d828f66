-- A stand-in for SQL Server with the budget database, which can't be had here.
-- select_dict_baccount: the dictionary of budget accounts (refer_items of the list BACCOUNT). The T-SQL condition
-- @cWhere (accounts of the income kinds) is not evaluated here: the list holds those accounts only.
-- params: @nMode int, @nLink int, @dDate varchar = NULL, @cFilter varchar = NULL, @cFields varchar = NULL, @cFrom varchar = NULL, @cWhere varchar = NULL
select link, code, name from refer_items where list = 'BACCOUNT' order by code;
