-- A stand-in for SQL Server with the budget database, which can't be had here.
-- DOC_EDIT_FLAGS: may the document be changed: @bFlags 1 - yes, 0 - no, with the reason in @cReason (the document's
-- attribute ATTR_EDIT_LOCK). A link that is no document of the object is an error.
-- params: @ObjCode varchar, @link int, @bFlags int = NULL OUTPUT, @cReason varchar = NULL OUTPUT
select raiserror('Документ ' || @link || ' не найден.') as "@link"
where not exists (select 1 from rem1 where link = @link and object = obj_id(@ObjCode));
select case when l.reason is null then 1 else 0 end as "@bFlags", l.reason as "@cReason"
from (select attr(@link, 'ATTR_EDIT_LOCK') as reason) l;
