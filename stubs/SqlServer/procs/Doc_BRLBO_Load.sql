-- A stand-in for SQL Server with the budget database, which can't be had here.
-- Doc_BRLBO_Load: the sums LoadSum loads into a document's rows: per budget classification code (its name from the
-- dictionary DICTIONARY_KBK) the budget schedule (@nMode 1, br) or the obligation limits (@nMode 2, lbo) up to the
-- document's date (all of them without one). The stand-in's br_lbo has no accounts: @nAccount and @nCorr choose nothing.
-- params: @nMode int, @nAccount int = NULL, @nCorr int = NULL, @dDate varchar = NULL, @nLink int, @cObjCode varchar
select b.kbk, sum(case when @nMode = 2 then b.lbo else b.br end) as rest,
       (select i.name from refer_items i where i.list = 'DICTIONARY_KBK' and i.code = b.kbk) as note
from br_lbo b
where ifnull(@dDate, '') = '' or b.date <= @dDate
group by b.kbk
order by b.kbk;
