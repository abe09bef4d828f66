-- A stand-in for SQL Server with the budget database, which can't be had here.
-- DOC_ANALITIC_SAVE: sets (checked 1) or removes (checked 0) the signs of #TEMP_SELECT_CHECKS (checked, NOTE) on the
-- documents of #TEMP_SELECT_LINKS (LINK); a sign set by the user counts as the user's (run 0). A sign of another
-- document type is refused with a message for the user (#MSG#text#).
-- params: @cTable varchar, @cObjCode varchar, @cChecks varchar
select raiserror('#MSG#Признак ' || c.NOTE || ' не относится к документам ' || @cObjCode || '#') as "@cChecks"
from "#TEMP_SELECT_CHECKS" c
where not exists (select 1 from analitic_signs s where s.link = c.NOTE and s.object = @cObjCode);
delete from doc_analitic
where link_up in (select LINK from "#TEMP_SELECT_LINKS") and sign in (select NOTE from "#TEMP_SELECT_CHECKS" where checked = 0);
insert or replace into doc_analitic (link_up, sign, run)
select l.LINK, c.NOTE, 0 from "#TEMP_SELECT_LINKS" l, "#TEMP_SELECT_CHECKS" c where c.checked = 1;
