-- A stand-in for SQL Server with the budget database, which can't be had here.
-- LIST: the documents of an object; with @rid, only those whose link (or, for attached documents, whose
-- parent) was handed in sys_link under that request id. An unknown object is an error.
-- params: @cObjCode varchar, @rid varchar = NULL, @cFields varchar = NULL, @cFrom varchar = NULL, @PRID varchar = NULL, @cDocCode varchar = NULL
select raiserror('Объект ' || @cObjCode || ' не найден.') as "@cObjCode" where obj_id(@cObjCode) is null;
-- when upper(@cObjCode) not in ('DICTIONARY_OPER_PROV', 'DICTIONARY_ACCOUNT_CORR_OFK', 'DOCUMENTS_EDS_OFFLINE')
select r.link, r.link_up, r.number, r.date, r.summa, r.note,
       attr(r.link, 'URL_PRIMARY_IMAGE') as path,
       attr(r.link, 'ATTR_CORR') as corr,
       attr(r.link, 'ATTR_KBK') as kbk,
       attr(r.link, 'ATTR_FILE_NAME') as filename,
       null as code, null as name, null as baccount,
       attr(r.link, 'ATTR_LINK_BO') as link_bo,
       attr(r.link, 'ATTR_DS') as ds
from rem1 r
where r.object = obj_id(@cObjCode)
  and (@rid is null or r.link in (select link from sys_link where rid = @rid) or r.link_up in (select link from sys_link where rid = @rid))
-- a dictionary's entries (refer_items: its code and name, also as number and note; baccount: the entry's link, the
-- BK account record of an entry of the BK accounts)
union all
select i.link, null, i.code, null, null, i.name, null, null, null, null, i.code, i.name, i.link, null, null from refer_items i where i.list = @cObjCode
order by link;
-- the operations with their postings (oper_prov)
-- when upper(@cObjCode) = 'DICTIONARY_OPER_PROV'
select link, oper, oper_sname, oper_sn, cdebit, ccredit from oper_prov order by oper, oper_sn;
-- the accounts of correspondents in the treasury with their bank details (account_corr_ofk)
-- when upper(@cObjCode) = 'DICTIONARY_ACCOUNT_CORR_OFK'
select link, CACCOUNT, CORR, caccext, cbank, bank_name, ks, ccorr, cppu, CSUMKIND from account_corr_ofk order by link;
-- the offline documents: their file (REFERENCE_OUT_FILE_NAME), signatures (DIGITAL_SIGNATURE: orders - how
-- many, value - the certificates), last status (rem1_sign) and the object whose SQUERY_UNION_EDS_REQ_LEVEL they need
-- when upper(@cObjCode) = 'DOCUMENTS_EDS_OFFLINE'
select r.link, r.number, r.date, r.note as doc_name, r.object as squery_object,
       attr(r.link, 'ATTR_CORR') as name_bp,
       attr(r.link, 'ATTR_DATE_EXEC') as date_exec,
       attr(r.link, 'REFERENCE_OUT_FILE_NAME') as file_name,
       (select a.orders from rem1_app a where a.link_up = r.link and a.object = obj_id('DIGITAL_SIGNATURE')) as sig_count,
       attr(r.link, 'DIGITAL_SIGNATURE') as sig_names,
       (select n.name from rem1_sign s join s_note n on n.link = s.stat where s.link_up = r.link order by s.link desc limit 1) as status
from rem1 r
where r.object = obj_id(@cObjCode) and (@rid is null or r.link in (select link from sys_link where rid = @rid))
order by r.link;
