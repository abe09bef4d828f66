-- A stand-in for SQL Server with the budget database, which can't be had here.
-- web_temp_collection: operations over the documents of a temporary table, by mode. 1: removes the analytic signs
-- that the automaton set (not those of users) from the documents of #iia_temp_link_table (LINK); 2: rejects the
-- documents of #temptable (link) for the reason @cText, with the protocol; 4: the signatures of the documents in
-- #linksTable (a document without any: one row without a signer), and in @cTextOut the table's name and the captions
-- of its columns after the first, joined by '&'. The stand-in can't take a table by its name: each mode reads its own.
-- params: @cObjCode varchar = NULL, @nMode int, @cTable varchar = NULL, @cText varchar = NULL, @cTextOut varchar = NULL OUTPUT
-- when @nMode = 1
delete from doc_analitic where run > 0 and link_up in (select LINK from "#iia_temp_link_table");
-- when @nMode = 2
delete from rem1_app where object = obj_id('ATTR_BREAK_REASON') and link_up in (select link from "#temptable");
insert into rem1_app (link_up, object, value)
select r.link, obj_id('ATTR_BREAK_REASON'), @cText from rem1 r where r.link in (select link from "#temptable");
select '' as XMLHeader, 'cRepHeader' as code, '<h3>Документы забракованы</h3>' as value;
select 'number' as XMLColumn, 'Номер' as caption, null as code
union all select 'date', 'Дата', null
union all select 'reason', 'Причина браковки', null;
select r.number, substr(r.date, 9, 2) || '.' || substr(r.date, 6, 2) || '.' || substr(r.date, 1, 4) as date, @cText as reason
from rem1 r where r.link in (select link from "#temptable") order by r.link;
-- when @nMode = 4
select r.link as link, r.number as number, substr(r.date, 1, 10) as doc_date, u.full_name as signer, s.date as sign_date
from rem1 r
left join doc_signs s on s.link_up = r.link
left join s_users u on u.uid = s.users
where r.link in (select link from "#linksTable")
order by r.link, s.date;
select 'Подписи&Номер&Дата документа&Подписал&Дата подписи' as "@cTextOut";
