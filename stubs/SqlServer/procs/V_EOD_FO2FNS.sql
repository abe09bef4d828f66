-- A stand-in for SQL Server with the budget database, which can't be had here.
-- V_EOD_FO2FNS: the 28n export of the financial body to the tax offices, for one document type (1 - tax benefits,
-- 5 - the administrative-territorial composition) and a period (yyyyMMdd): the revenue records (fo2fns) of the period
-- that pass the selections (object_var links whose object_var_records hold the chosen dictionary entries; '0' -
-- all), one file per tax office (T0<type><SONO code><last digit of the year>.001: cNameFile, cText). @cNotEmpty = '1':
-- no file for an office without records.
-- params: @cType varchar, @dBegin varchar, @dEnd varchar, @nImns varchar, @nAte varchar, @nIncome varchar, @nAccount varchar, @dToday varchar, @cNotEmpty varchar
drop table if exists "#fo2fns_rows";
create temp table "#fo2fns_rows" as
select distinct f.ifns, case when @cType = '5' then null else f.rowid end as rid,
       case when @cType = '5' then a.code || '|' || a.name
            else ifnull(k.number, '') || '|' || ifnull(a.code, '') || '|' || ifnull(b.code, '') || '|' || f.date || '|' || printf('%.2f', f.summa) end as line
from fo2fns f
left join refer_items a on a.list = 'ATE' and a.link = f.ate
left join refer_items b on b.list = 'BACCOUNT' and b.link = f.baccount
left join rem1 k on k.link = f.income
where f.date between substr(@dBegin, 1, 4) || '-' || substr(@dBegin, 5, 2) || '-' || substr(@dBegin, 7, 2)
                 and substr(@dEnd, 1, 4) || '-' || substr(@dEnd, 5, 2) || '-' || substr(@dEnd, 7, 2)
  and (@nAte = '0' or f.ate in (select record from object_var_records where link_up = @nAte))
  and (@nIncome = '0' or f.income in (select record from object_var_records where link_up = @nIncome))
  and (@nAccount = '0' or f.baccount in (select record from object_var_records where link_up = @nAccount));
select 'T0' || @cType || i.code || substr(@dToday, 4, 1) || '.001' as cNameFile,
       'ФО-ФНС|' || @cType || '|' || i.code || '|' || @dBegin || '|' || @dEnd || '|' || (select count(*) from "#fo2fns_rows" r where r.ifns = i.link)
       || char(13) || char(10) || ifnull((select group_concat(line, char(13) || char(10)) from "#fo2fns_rows" r where r.ifns = i.link), '') as cText
from refer_items i
where i.list = 'IMNS'
  and (@nImns = '0' or i.link in (select record from object_var_records where link_up = @nImns))
  and (@cNotEmpty = '0' or exists (select 1 from "#fo2fns_rows" r where r.ifns = i.link))
order by i.code;
