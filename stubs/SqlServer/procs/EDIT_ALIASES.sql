-- A stand-in for SQL Server with the budget database, which can't be had here.
-- EDIT_ALIASES: the aliases of a document's tables by their number (orders) in EDIT's result.
-- params: @ObjCode varchar
select calias, orders from obj_aliases where object = @ObjCode order by orders;
