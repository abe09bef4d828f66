-- A stand-in for SQL Server with the budget database, which can't be had here.
-- SELECT_OPER_RELATION: the tree of an operation's relations (rows link, link_up - the parent's link, null at the root,
-- name): the operation @cOper, its postings (oper_prov) and under each posting the postings of other operations that
-- debit the account it credits. @nMode: 0 - this tree (the only mode the client asks for).
-- params: @cOper varchar, @nMode int = 0
select 'O' || @cOper as link, null as link_up, oper || ' ' || ifnull(oper_sname, '') as name
from (select oper, oper_sname from oper_prov where oper = @cOper order by oper_sn limit 1)
union all
select 'P' || link, 'O' || @cOper, 'Проводка ' || ifnull(oper_sn, '') || ': Дт ' || ifnull(cdebit, '') || ' Кт ' || ifnull(ccredit, '')
from oper_prov where oper = @cOper
union all
select 'P' || p.link || '.' || r.link, 'P' || p.link,
       r.oper || ' ' || ifnull(r.oper_sname, '') || ', проводка ' || ifnull(r.oper_sn, '') || ': Дт ' || r.cdebit || ' Кт ' || ifnull(r.ccredit, '')
from oper_prov p join oper_prov r on r.cdebit = p.ccredit and r.oper <> p.oper
where p.oper = @cOper;
