-- A stand-in for SQL Server with the budget database, which can't be had here.
-- LIST: the documents of an object; with @rid, only those whose link (or, for attached documents, whose
-- parent) was handed in sys_link under that request id.
-- params: @cObjCode varchar, @rid varchar = NULL, @cFields varchar = NULL, @cFrom varchar = NULL, @PRID varchar = NULL, @cDocCode varchar = NULL
select r.link, r.link_up, r.number, r.date, r.summa, r.note,
       (select a.value from rem1_app a where a.link_up = r.link and a.object = obj_id('URL_PRIMARY_IMAGE')) as path
from rem1 r
where r.object = obj_id(@cObjCode)
  and (@rid is null or r.link in (select link from sys_link where rid = @rid) or r.link_up in (select link from sys_link where rid = @rid))
order by r.link;
