-- A stand-in for SQL Server with the budget database, which can't be had here.
-- EDIT: the tables of a document: its header with its attributes (baccount, bcorr: the ids of its BK account and
-- correspondent; the attributes the form's plug-ins fill), then its rows (rem2; rest: the sums LoadSum loads, not
-- kept); @Link = -1: the empty tables. The image of payment orders (DOCUMENTS_X401002_SHOW): a third table, the
-- payment orders whose links the caller put in #TMP_LOOK_PLAT (REF2), one row each.
-- params: @Link int, @ObjCode varchar
-- when @ObjCode not like 'DOCUMENTS_PRIMARY%'
select r.link, r.number, r.date, r.summa, r.note,
       (select a.value from rem1_app a where a.link_up = r.link and a.object = obj_id('ATTR_CORR')) as corr,
       (select a.value from rem1_app a where a.link_up = r.link and a.object = obj_id('ATTR_KBK')) as kbk,
       (select a.value from rem1_app a where a.link_up = r.link and a.object = obj_id('ATTR_BACCOUNT')) as baccount,
       (select a.value from rem1_app a where a.link_up = r.link and a.object = obj_id('ATTR_BCORR')) as bcorr,
       (select a.value from rem1_app a where a.link_up = r.link and a.object = obj_id('ATTR_CORR_LINK')) as corr_link,
       (select a.value from rem1_app a where a.link_up = r.link and a.object = obj_id('ATTR_BOSS')) as boss,
       (select a.value from rem1_app a where a.link_up = r.link and a.object = obj_id('ATTR_BUH_FIO')) as buh_fio,
       (select a.value from rem1_app a where a.link_up = r.link and a.object = obj_id('ATTR_LINK_BO')) as link_bo,
       (select a.value from rem1_app a where a.link_up = r.link and a.object = obj_id('ATTR_BO_NUMBER')) as bo_number,
       (select a.value from rem1_app a where a.link_up = r.link and a.object = obj_id('ATTR_PURPOSE')) as purpose,
       (select a.value from rem1_app a where a.link_up = r.link and a.object = obj_id('ATTR_DICT')) as dict,
       (select a.value from rem1_app a where a.link_up = r.link and a.object = obj_id('ATTR_CCORR')) as ccorr,
       (select a.value from rem1_app a where a.link_up = r.link and a.object = obj_id('ATTR_CORR_N')) as corr_n,
       (select a.value from rem1_app a where a.link_up = r.link and a.object = obj_id('ATTR_ACCOUNT_PAGE_CASH')) as account_page_cash,
       (select a.value from rem1_app a where a.link_up = r.link and a.object = obj_id('ATTR_BASIS')) as basis
from rem1 r
where r.link = @Link and r.object = obj_id(@ObjCode);
select r2.link, r2.kbk, r2.summa, r2.note, r2.oper, r2.oper_sname, r2.cdebit, r2.ccredit, r2.oper_sn, r2.account2, r2.corr2, null as rest
from rem2 r2 where r2.link_up = @Link order by r2.orders, r2.link;
-- an attached (primary) document: the document it is attached to, its file's name and path in the storage
-- when @ObjCode like 'DOCUMENTS_PRIMARY%'
select r.link, r.link_up, r.date, r.note,
       (select a.value from rem1_app a where a.link_up = r.link and a.object = obj_id('ATTR_FILE_NAME')) as filename,
       (select a.value from rem1_app a where a.link_up = r.link and a.object = obj_id('URL_PRIMARY_IMAGE')) as path
from rem1 r
where r.link = @Link and r.object = obj_id(@ObjCode);
-- when upper(@ObjCode) = 'DOCUMENTS_X401002_SHOW' and @Link <> -1
select r.link, r.number, r.date, r.summa, r.note,
       (select a.value from rem1_app a where a.link_up = r.link and a.object = obj_id('ATTR_CORR')) as corr
from rem1 r
where r.link in (select REF2 from "#TMP_LOOK_PLAT")
order by r.link;
