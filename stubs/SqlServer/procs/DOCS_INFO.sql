-- A stand-in for SQL Server with the budget database, which can't be had here.
-- DOCS_INFO: information on the documents. Without a mode: the number and the sum of the documents of each type.
-- Mode DOCUMENT: the document @cParam1 (link) with its marks: its state, break reason and analytic signs.
-- params: @cModeCode varchar = NULL, @cParam1 varchar = NULL
-- when @cModeCode is null
select o.code, o.name, count(*) as cnt, sum(r.summa) as summa
from rem1 r join s_objects o on o.link = r.object
group by o.code, o.name
order by o.code;
-- when upper(@cModeCode) = 'DOCUMENT'
select '' as XMLHeader, 'cRepHeader' as code, '<h3>Документ № ' || r.number || '</h3>' as value
from rem1 r where r.link = @cParam1;
select 'name' as XMLColumn, 'Реквизит' as caption, null as code
union all select 'value', 'Значение', null;
select 'Сумма' as name, printf('%.2f', r.summa) as value from rem1 r where r.link = @cParam1
union all select 'Состояние', ifnull(attr(r.link, 'ATTR_STATE'), 'Не авторизован')
from rem1 r where r.link = @cParam1
union all select 'Причина браковки', value from rem1_app
where link_up = @cParam1 and object = obj_id('ATTR_BREAK_REASON')
union all select 'Аналитические признаки', names from (select group_concat(s.name, ', ') as names from doc_analitic d
join analitic_signs s on s.link = d.sign where d.link_up = @cParam1) where names is not null;
