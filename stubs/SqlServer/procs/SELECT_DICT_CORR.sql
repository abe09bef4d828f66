-- A stand-in for SQL Server with the budget database, which can't be had here.
-- SELECT_DICT_CORR: correspondents of a type (@cType, a quoted code: refer_items of that list), with csono, the
-- code of a tax office (here the entry's code; the T-SQL of @cFields is not evaluated).
-- params: @nMode int, @nLink int, @dDate varchar = NULL, @cFilter varchar = NULL, @cFields varchar = NULL, @cFrom varchar = NULL, @cWhere varchar = NULL, @cOrder varchar = NULL, @cType varchar = NULL
select link, code, name, code as csono from refer_items where list = trim(@cType, '''') order by code;
