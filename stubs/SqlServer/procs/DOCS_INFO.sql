-- A stand-in for SQL Server with the budget database, which can't be had here.
-- DOCS_INFO: information on the documents; without a mode, the number and the sum of the documents of each type.
-- params: @cModeCode varchar = NULL, @cParam1 varchar = NULL
select o.code, o.name, count(*) as cnt, sum(r.summa) as summa
from rem1 r join s_objects o on o.link = r.object
where @cModeCode is null
group by o.code, o.name
order by o.code;
