-- A stand-in for SQL Server with the budget database, which can't be had here.
-- DOC_ANALITIC_SELECT: the analytic signs of a document type with their state on the documents of #TEMP_SELECT_ANALITIC
-- (LINK): checked 1 - every document has the sign, 2 - some of them, 0 - none.
-- params: @cTable varchar, @cObjCode varchar
select case (select count(distinct d.link_up) from doc_analitic d
             where d.sign = s.link and d.link_up in (select LINK from "#TEMP_SELECT_ANALITIC"))
           when 0 then 0
           when (select count(distinct LINK) from "#TEMP_SELECT_ANALITIC") then 1
           else 2 end as checked,
       s.link as NOTE, s.name as NAME
from analitic_signs s
where s.object = @cObjCode
order by s.link;
