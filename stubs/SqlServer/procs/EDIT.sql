-- A stand-in for SQL Server with the budget database, which can't be had here.
-- EDIT: the tables of a document: its header with its attributes, then its rows (rem2); @Link = -1: the empty tables.
-- params: @Link int, @ObjCode varchar
-- when @ObjCode not in ('DOCUMENTS_ACCSTATE', 'DOCUMENTS_EXEC_BO')
select r.link, r.number, r.date, r.summa, r.note,
       (select a.value from rem1_app a where a.link_up = r.link and a.object = obj_id('ATTR_CORR')) as corr,
       (select a.value from rem1_app a where a.link_up = r.link and a.object = obj_id('ATTR_KBK')) as kbk
from rem1 r
where r.link = @Link and r.object = obj_id(@ObjCode);
select r2.link, r2.kbk, r2.summa, r2.note from rem2 r2 where r2.link_up = @Link order by r2.orders, r2.link;
-- issue 18: the state of the account of the document @Link (its attribute ATTR_ACCOUNT) on its date
-- when @ObjCode = 'DOCUMENTS_ACCSTATE'
select i.code as caccount, i.link as account, null as baccount, null as corr, r.date
from rem1 r
left join rem1_app a on a.link_up = r.link and a.object = obj_id('ATTR_ACCOUNT')
left join refer_items i on i.list = 'DICTIONARY_PERSONAL_ACCOUNT' and i.link = a.value
where r.link = @Link;
-- issue 18: the execution of budget obligations today
-- when @ObjCode = 'DOCUMENTS_EXEC_BO'
select null as caccount, null as account, null as baccount, null as corr, substr(getdate(), 1, 10) || ' 00:00:00.000' as date;
