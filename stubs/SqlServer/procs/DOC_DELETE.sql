-- A stand-in for SQL Server with the budget database, which can't be had here.
-- DOC_DELETE: the removal method of documents (obj's REMOVE_METHOD, run by DDs): deletes the documents listed in
-- #t_doc_links (link, object) that are of that object, with their attributes and rows; a table of the links with
-- del = 1 for each deleted document, then the protocol.
-- params: @cTable varchar = '#t_doc_links'
select t.link, case when exists (select 1 from rem1 r where r.link = t.link and r.object = t.object) then 1 else 0 end as del
from "#t_doc_links" t;
select '<p>Удалено документов: ' || (select count(*) from rem1 r join "#t_doc_links" t on t.link = r.link and t.object = r.object)
       || ' из ' || (select count(*) from "#t_doc_links") || '</p>' as HTMLCODE, 0 as RESULT;
delete from rem1_app where link_up in (select r.link from rem1 r join "#t_doc_links" t on t.link = r.link and t.object = r.object);
delete from rem2 where link_up in (select r.link from rem1 r join "#t_doc_links" t on t.link = r.link and t.object = r.object);
delete from rem1 where link in (select r.link from rem1 r join "#t_doc_links" t on t.link = r.link and t.object = r.object);
