-- A stand-in for SQL Server with the budget database, which can't be had here.
-- web_temp_collection: works on the documents listed in a temp table, by mode. Mode 4: the signatures of the documents
-- in #linksTable (a document without any: one row without a signer), and in @cTextOut the table's name and the
-- captions of its columns after the first, joined by '&'.
-- params: @cObjCode varchar = NULL, @nMode int, @cTable varchar = NULL, @cText varchar = NULL, @cTextOut varchar = NULL OUTPUT
select r.link as link, r.number as number, substr(r.date, 1, 10) as doc_date, u.full_name as signer, s.date as sign_date
from rem1 r
left join doc_signs s on s.link_up = r.link
left join s_users u on u.uid = s.users
where @nMode = 4 and r.link in (select link from "#linksTable")
order by r.link, s.date;
select 'Подписи&Номер&Дата документа&Подписал&Дата подписи' as "@cTextOut" where @nMode = 4;
