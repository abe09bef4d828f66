-- A stand-in for SQL Server with the budget database, which can't be had here.
-- EDIT: the tables of a document: its header with its attributes, then its rows (rem2); @Link = -1: the empty tables.
-- The image of payment orders (DOCUMENTS_X401002_SHOW, issue 13): a third table, the payment orders whose links the
-- caller put in #TMP_LOOK_PLAT (REF2), one row each.
-- params: @Link int, @ObjCode varchar
select r.link, r.number, r.date, r.summa, r.note,
       (select a.value from rem1_app a where a.link_up = r.link and a.object = obj_id('ATTR_CORR')) as corr,
       (select a.value from rem1_app a where a.link_up = r.link and a.object = obj_id('ATTR_KBK')) as kbk,
       (select a.value from rem1_app a where a.link_up = r.link and a.object = obj_id('ATTR_LINK_BO')) as link_bo
from rem1 r
where r.link = @Link and r.object = obj_id(@ObjCode);
select r2.link, r2.kbk, r2.summa, r2.note from rem2 r2 where r2.link_up = @Link order by r2.orders, r2.link;
-- when upper(@ObjCode) = 'DOCUMENTS_X401002_SHOW' and @Link <> -1
select r.link, r.number, r.date, r.summa, r.note,
       (select a.value from rem1_app a where a.link_up = r.link and a.object = obj_id('ATTR_CORR')) as corr
from rem1 r
where r.link in (select REF2 from "#TMP_LOOK_PLAT")
order by r.link;
