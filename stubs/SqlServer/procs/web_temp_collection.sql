-- A stand-in for SQL Server with the budget database, which can't be had here.
-- web_temp_collection: operations over the documents of a temporary table. @nMode 1: removes the analytic signs that
-- the automaton set (not those of users) from the documents of #iia_temp_link_table (LINK); 2: rejects the documents
-- of #temptable (link) for the reason @cText, with the protocol. The stand-in can't take a table by its name: it reads
-- the table of each mode and makes the ones missing in the session empty.
-- params: @cObjCode varchar = NULL, @nMode int, @cTable varchar, @cText varchar = NULL, @cTextOut varchar = NULL OUTPUT
create temp table if not exists "#iia_temp_link_table" (LINK int);
create temp table if not exists "#temptable" (link int);
delete from doc_analitic where @nMode = 1 and run > 0 and link_up in (select LINK from "#iia_temp_link_table");
delete from rem1_app where @nMode = 2 and object = obj_id('ATTR_BREAK_REASON') and link_up in (select link from "#temptable");
insert into rem1_app (link_up, object, value)
select r.link, obj_id('ATTR_BREAK_REASON'), @cText from rem1 r where @nMode = 2 and r.link in (select link from "#temptable");
select '' as XMLHeader, 'cRepHeader' as code, '<h3>Документы забракованы</h3>' as value where @nMode = 2;
select 'number' as XMLColumn, 'Номер' as caption, null as code where @nMode = 2
union all select 'date', 'Дата', null where @nMode = 2
union all select 'reason', 'Причина браковки', null where @nMode = 2;
select r.number, substr(r.date, 9, 2) || '.' || substr(r.date, 6, 2) || '.' || substr(r.date, 1, 4) as date, @cText as reason
from rem1 r where @nMode = 2 and r.link in (select link from "#temptable") order by r.link;
