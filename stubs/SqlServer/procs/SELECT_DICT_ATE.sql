-- A stand-in for SQL Server with the budget database, which can't be had here.
-- SELECT_DICT_ATE: the dictionary of administrative-territorial units (refer_items of the list ATE, code: OKATO).
-- params: @nMode int, @nLink int, @dDate varchar = NULL, @cFilter varchar = NULL, @cFields varchar = NULL, @cFrom varchar = NULL, @cWhere varchar = NULL, @cOrder varchar = NULL
select link, code, name from refer_items where list = 'ATE' order by code;
