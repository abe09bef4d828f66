-- A stand-in for SQL Server with the budget database, which can't be had here.
-- SEARCH_SETTINGS_SELECT: the search settings of a search object for a document: the dictionary it searches (the
-- setting @ObjCode/@DocCode) and that dictionary's method (its setting @funcProp); none when the search has no
-- setting for the document. No automaton (@AutoCode) is chosen here.
-- params: @ObjCode varchar, @AutoCode varchar = NULL, @DocCode varchar, @funcProp varchar
select @ObjCode as CODE, s.value as DICT, get_val(s.value, @funcProp, 0) as METHOD
from settings s
where s.object = @ObjCode and s.property = @DocCode and s.users = 0;
