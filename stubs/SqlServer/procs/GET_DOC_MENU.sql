-- A stand-in for SQL Server with the budget database, which can't be had here.
-- GET_DOC_MENU: the tool rows of an object's toolbar or of the main menu; link_self is null for the bar itself.
-- @nVisible2 = 1: the tools of the document's form (in_form = 1), else those of its list or the main menu; the
-- document's settings element (@nLinkObjVar) chooses nothing here.
-- params: @cCode varchar, @nVisible1 int = 0, @nVisible2 int = 0, @nLinkObjVar varchar = NULL
select obj_code as OBJ_CODE, parent_code as OBJ_PARENT_CODE, title,
       case when parent_code is null then null else link end as link_self, script, tool_code, access
from doc_menu
where code = @cCode and in_form = case when ifnull(@nVisible2, 0) = 1 then 1 else 0 end
order by orders, link;
