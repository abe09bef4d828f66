-- A stand-in for SQL Server with the budget database, which can't be had here.
-- PRIMARY_DELETE: deletes the primary documents listed in #t_doc_links (link, object) with their attributes;
-- a table of links with del = 1 for each deleted document, then the protocol.
-- params: @cTable varchar = '#t_doc_links'
select t.link, case when exists (select 1 from rem1 r where r.link = t.link) then 1 else 0 end as del from "#t_doc_links" t;
select '<p>Удалено первичных документов: ' || (select count(*) from rem1 where link in (select link from "#t_doc_links")) || '</p>' as HTMLCODE, 0 as RESULT;
delete from rem1_app where link_up in (select link from "#t_doc_links");
delete from rem1 where link in (select link from "#t_doc_links");
