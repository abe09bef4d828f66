-- A stand-in for SQL Server with the budget database, which can't be had here.
-- M_EXEC_SQUERY: runs a report (here the register of payment orders): the documents recorded in the user's
-- selections @cOtbors (their links, comma-separated), ordered by the checked fields of the grouping @nGroup
-- (in their order), then a total.
-- params: @nRep int, @cParams varchar, @cPar1 varchar, @cPar2 varchar, @cOtbors varchar, @cTree varchar, @cPar3 varchar = NULL, @nGroup int = NULL
drop table if exists "#reestr";
create temp table "#reestr" as
select r.link, r.number, substr(r.date, 9, 2) || '.' || substr(r.date, 6, 2) || '.' || substr(r.date, 1, 4) as date, r.date as sort_date,
       r.summa, attr(r.link, 'ATTR_CORR') as corr, r.note
from rem1 r
where r.link in (select o.record from object_var_records o where ',' || @cOtbors || ',' like '%,' || o.link_up || ',%');
select d.link, d.number, d.date, d.summa, d.corr, d.note
from "#reestr" d
order by (select group_concat(case g.field when 'corr' then d.corr when 'date' then d.sort_date end, '|')
          from (select v.value as field from object_var_tree t, object_var_values v
                where t.link_up = @nGroup and t.checked = 1 and v.link_up = t.record order by t.orders) g), d.link;
select count(*) as cnt, sum(summa) as summa from "#reestr";
drop table "#reestr";
