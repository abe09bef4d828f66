-- A stand-in for SQL Server with the budget database, which can't be had here.
-- EDIT: the tables of a document: its header with its attributes (baccount, bcorr: the ids of its BK account and
-- correspondent; the attributes the form's plug-ins fill), then its rows (rem2; rest: the sums LoadSum loads, not
-- kept); @Link = -1: the empty tables. The image of payment orders (DOCUMENTS_X401002_SHOW): a third table, the
-- payment orders whose links the caller put in #TMP_LOOK_PLAT (REF2), one row each.
-- params: @Link int, @ObjCode varchar
-- when @ObjCode not like 'DOCUMENTS_PRIMARY%' and upper(@ObjCode) not in ('DOCUMENTS_7700022', 'DOCUMENTS_T0401002', 'DOCUMENTS_ACCSTATE', 'DOCUMENTS_EXEC_BO')
select r.link, r.number, r.date, r.summa, r.note,
       attr(r.link, 'ATTR_CORR') as corr,
       attr(r.link, 'ATTR_KBK') as kbk,
       attr(r.link, 'ATTR_BACCOUNT') as baccount,
       attr(r.link, 'ATTR_BCORR') as bcorr,
       attr(r.link, 'ATTR_CORR_LINK') as corr_link,
       attr(r.link, 'ATTR_BOSS') as boss,
       attr(r.link, 'ATTR_BUH_FIO') as buh_fio,
       attr(r.link, 'ATTR_LINK_BO') as link_bo,
       attr(r.link, 'ATTR_BO_NUMBER') as bo_number,
       attr(r.link, 'ATTR_PURPOSE') as purpose,
       attr(r.link, 'ATTR_DICT') as dict,
       attr(r.link, 'ATTR_CCORR') as ccorr,
       attr(r.link, 'ATTR_CORR_N') as corr_n,
       attr(r.link, 'ATTR_ACCOUNT_PAGE_CASH') as account_page_cash,
       attr(r.link, 'ATTR_BASIS') as basis
from rem1 r
where r.link = @Link and r.object = obj_id(@ObjCode);
select r2.link, r2.kbk, r2.summa, r2.note, r2.oper, r2.oper_sname, r2.cdebit, r2.ccredit, r2.oper_sn, r2.account2, r2.corr2, null as rest
from rem2 r2 where r2.link_up = @Link order by r2.orders, r2.link;
-- an attached (primary) document: the document it is attached to, its file's name and path in the storage
-- when @ObjCode like 'DOCUMENTS_PRIMARY%'
select r.link, r.link_up, r.date, r.note,
       attr(r.link, 'ATTR_FILE_NAME') as filename,
       attr(r.link, 'URL_PRIMARY_IMAGE') as path
from rem1 r
where r.link = @Link and r.object = obj_id(@ObjCode);
-- when upper(@ObjCode) = 'DOCUMENTS_X401002_SHOW' and @Link <> -1
select r.link, r.number, r.date, r.summa, r.note,
       attr(r.link, 'ATTR_CORR') as corr
from rem1 r
where r.link in (select REF2 from "#TMP_LOOK_PLAT")
order by r.link;
-- a budget obligation and a payment order's draft (CopyBoToPp copies the one into the other): the header with
-- the accounts of the payer (1) and the recipient (2), their bank details (from DICTIONARY_ACCOUNT_CORR_OFK),
-- kept as attributes ATTR_<FIELD>; the rows with the BO's number and the parts of the BK code
-- when upper(@ObjCode) in ('DOCUMENTS_7700022', 'DOCUMENTS_T0401002')
select r.link, r.number, r.date, r.summa, r.note,
       max(case o.code when 'ATTR_CORR' then a.value end) as corr, max(case o.code when 'ATTR_KBK' then a.value end) as kbk,
       max(case o.code when 'ATTR_BACCOUNT' then a.value end) as baccount, max(case o.code when 'ATTR_BCORR' then a.value end) as bcorr,
       max(case o.code when 'ATTR_LINK_BO' then a.value end) as link_bo,
       max(case o.code when 'ATTR_CACCOUNT1' then a.value end) as caccount1, max(case o.code when 'ATTR_ACCOUNT1' then a.value end) as account1,
       max(case o.code when 'ATTR_CORR1' then a.value end) as corr1, max(case o.code when 'ATTR_CORR1_N' then a.value end) as corr1_n,
       max(case o.code when 'ATTR_XCACCOUNT1' then a.value end) as xcaccount1, max(case o.code when 'ATTR_BIC1' then a.value end) as bic1,
       max(case o.code when 'ATTR_BANK_N1' then a.value end) as bank_n1, max(case o.code when 'ATTR_KS1' then a.value end) as ks1,
       max(case o.code when 'ATTR_CCORR1' then a.value end) as ccorr1, max(case o.code when 'ATTR_CPP1' then a.value end) as cpp1,
       max(case o.code when 'ATTR_CSUMKIND1' then a.value end) as csumkind1,
       max(case o.code when 'ATTR_CACCOUNT2' then a.value end) as caccount2, max(case o.code when 'ATTR_ACCOUNT2' then a.value end) as account2,
       max(case o.code when 'ATTR_CCORR2' then a.value end) as ccorr2, max(case o.code when 'ATTR_CORR2' then a.value end) as corr2,
       max(case o.code when 'ATTR_CORR2_N' then a.value end) as corr2_n,
       max(case o.code when 'ATTR_XCACCOUNT2' then a.value end) as xcaccount2, max(case o.code when 'ATTR_BIC2' then a.value end) as bic2,
       max(case o.code when 'ATTR_BANK_N2' then a.value end) as bank_n2, max(case o.code when 'ATTR_KS2' then a.value end) as ks2,
       max(case o.code when 'ATTR_CPP2' then a.value end) as cpp2, max(case o.code when 'ATTR_CSUMKIND2' then a.value end) as csumkind2
from rem1 r left join rem1_app a on a.link_up = r.link left join s_objects o on o.link = a.object
where r.link = @Link and r.object = obj_id(@ObjCode)
group by r.link;
select r2.link, r2.kbk, r2.summa, r2.note, r2.num_bo, r2.dep, r2.div, r2.tgt, r2.exp, r2.item, r2.add_bk, r2.lcl,
       r2.cdep, r2.cdiv, r2.ctgt, r2.cexp, r2.citem, r2.cadd_bk, r2.clcl
from rem2 r2 where r2.link_up = @Link order by r2.orders, r2.link;
-- the state of the account of the document @Link (its attribute ATTR_ACCOUNT) on its date
-- when @ObjCode = 'DOCUMENTS_ACCSTATE'
select i.code as caccount, i.link as account, null as baccount, null as corr, r.date
from rem1 r
left join rem1_app a on a.link_up = r.link and a.object = obj_id('ATTR_ACCOUNT')
left join refer_items i on i.list = 'DICTIONARY_PERSONAL_ACCOUNT' and i.link = a.value
where r.link = @Link;
-- the execution of budget obligations today
-- when @ObjCode = 'DOCUMENTS_EXEC_BO'
select null as caccount, null as account, null as baccount, null as corr, substr(getdate(), 1, 10) || ' 00:00:00.000' as date;
