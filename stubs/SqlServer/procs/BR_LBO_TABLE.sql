-- A stand-in for SQL Server with the budget database, which can't be had here.
-- BR_LBO_TABLE: for each row of #BR_LBO_VALUES (row, field, value) the budget classification code (its
-- values joined by '.') with its budget schedule (br) and obligation limits (lbo) up to the date.
-- params: @nLink int, @cObjCode varchar, @cDate varchar = NULL, @cPeriod varchar = NULL, @cTable varchar = '#BR_LBO_VALUES'
select v.row, v.kbk,
       ifnull((select sum(b.br) from br_lbo b where b.kbk = v.kbk and (@cDate is null or b.date <= @cDate)), 0) as br,
       ifnull((select sum(b.lbo) from br_lbo b where b.kbk = v.kbk and (@cDate is null or b.date <= @cDate)), 0) as lbo
from (select row, group_concat(value, '.') as kbk
      from (select row, value from "#BR_LBO_VALUES" order by row, rowid)
      group by row) v
order by v.row;
